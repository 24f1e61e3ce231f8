using System;
using System.Collections.Generic;

namespace Fenlerel.Common.Models.CallevanOnboarding.Response
{
    /// <summary>
    /// Standard object used for responses by Fenlerel
    /// </summary>
    public class FenlerelResponse
    {
        /// <summary>
        /// Standard response: Accepted says whether the request was taken, with any reasons in
        /// Errors.
        /// </summary>
        public Guid FenlerelId { get; set; }
        public bool Accepted { get; set; }
        /// <summary>
        /// Starts null rather than empty, so callers must null-check before reading or adding.
        /// </summary>
        public List<string> Errors { get; set; } = null;
    }
}
