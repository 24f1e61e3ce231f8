namespace Fenlerel.Common.DomainClasses
{
    /// <summary>
    /// Holds the storage connection string.
    /// </summary>
    public class CloudStorageSettings
    {
        /// <summary>
        /// Storage connection string
        /// </summary>
        public string StorageConnection { get; set; }


    }
}
