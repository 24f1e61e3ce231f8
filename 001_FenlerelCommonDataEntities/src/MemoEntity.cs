/*
 * A message to a customer with sender, subject, image, read flag and content; its text fields use
 * lower-case names, and its order ID is a non-nullable Guid.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public partial class MemoEntity : BaseEntity
    {

        public Guid MemoEntityID { get; set; }
        public Guid CustomerEntityID { get; set; }
        public string sender_text { get; set; }
        public string subject { get; set; }
        public string image { get; set; }
        public bool is_read { get; set; }
        public string content { get; set; }
        public Guid OrderEntityID { get; set; }

    }
}
