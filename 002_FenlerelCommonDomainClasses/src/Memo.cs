/*
 * Message tied to a customer and an order, with sender text, subject, image, content and a read
 * flag; the constructor generates the key. OrderEntityID is not nullable and reads Guid.Empty
 * until set.
 */
using System;

namespace Fenlerel.Common.DomainClasses
{
    public class Memo : BaseClass
    {
        public Memo() {
            MemoEntityID = Guid.NewGuid();
        }

        public Guid MemoEntityID { get; set; }
        public string sender_text { get; set; }
        public string subject { get; set; }
        public string image { get; set; }
        public bool is_read { get; set; }
        public Guid CustomerEntityID { get; set; }
        public string content { get; set; }
        public Guid OrderEntityID { get; set; }
    }
}
