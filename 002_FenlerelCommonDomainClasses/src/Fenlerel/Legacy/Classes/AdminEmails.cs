namespace Fenlerel.Legacy.Classes
{
    /// <summary>
    /// Settings for the two admin emails in configcat
    /// </summary>
    public class AdminEmails
    {
        /// <summary>
        /// CRM email
        /// Configcat Name: ContactFormReceipientEmail>
        /// </summary>
        public string contactFormReceipientEmail { get; set; }
        /// <summary>
        /// CRM email name
        /// Configcat Name: ContactFormReceipientName>
        /// </summary>
        public string contactFormReceipientName { get; set; }
        /// <summary>
        /// User signup email
        /// Configcat Name: SignupFormReceipientEmail>
        /// </summary>
        public string signupFormReceipientEmail { get; set; }
        /// <summary>
        /// User signup email name
        /// Configcat Name: SignupFormReceipientName>
        /// </summary>
        public string signupFormReceipientName { get; set; }
    }
}
