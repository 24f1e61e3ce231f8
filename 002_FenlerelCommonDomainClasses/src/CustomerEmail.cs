/*
 * Outgoing email message: sender and recipient addresses with display names, a subject and
 * content.
 */
namespace Fenlerel.Common.DomainClasses
{
    public class CustomerEmail
    {
        /// <summary>
        /// These are public fields rather than properties; the constructor copies all six arguments
        /// in unchanged and checks none of them.
        /// </summary>
        public string FromAddress;
        public string FromName;

        public string ToAddress;
        public string ToName;

        public string MessageSubject;
        public string MessageContent;

        public CustomerEmail(string fromAddress, string fromName, string toAddress, string toName, string messageSubject, string messageContent)
        {
            this.FromAddress = fromAddress;
            this.FromName = fromName;
            this.ToAddress = toAddress;
            this.ToName = toName;
            this.MessageSubject = messageSubject;
            this.MessageContent = messageContent;
        }
    }
}
