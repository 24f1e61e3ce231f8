using System;
using Fenlerel.Legacy.MobileApi.ApiModels.Interfaces;

namespace Fenlerel.Legacy.MobileApi.ApiModels
{
    /// <summary>
    /// General API exception
    /// </summary>
    public class APIException : Exception, IAPIException
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public APIException() {
        }

        /// <summary>
        /// Constructor with parameter
        /// </summary>
        /// <param name="message">Message</param>
        public APIException(string message) : base(message) {
        }

    }

}
