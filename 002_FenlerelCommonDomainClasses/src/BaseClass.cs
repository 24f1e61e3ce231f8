/*
 * Common base that gives each entity three local-time timestamps: occurred, added and last
 * updated. Whichever constructor runs sets them.
 */
using System;
using Fenlerel.Common.DomainClasses.Interfaces;

namespace Fenlerel.Common.DomainClasses
{
    public class BaseClass : IBaseClass
    {
        /// <summary>
        /// Reads DateTime.Now three times, so the three values can differ by a few ticks.
        /// </summary>
        public BaseClass()
        {
            this.DateOccurred = DateTime.Now;
            this.DateAdded = DateTime.Now;
            this.DateUpdated = DateTime.Now;
        }
        public BaseClass(DateTime _DateOccurred, DateTime _DateAdded, DateTime _DateUpdated)
        {
            this.DateOccurred = _DateOccurred;
            this.DateAdded = _DateAdded;
            this.DateUpdated = _DateUpdated;
        }
        /// <summary>
        /// Keeps the two given dates and stamps DateUpdated with the current local time.
        /// </summary>
        public BaseClass(DateTime _DateOccurred, DateTime _DateAdded)
        {
            this.DateOccurred = _DateOccurred;
            this.DateAdded = _DateAdded;
            this.DateUpdated = DateTime.Now;
        }

        public DateTime DateOccurred { get; set; }

        public DateTime DateAdded { get; set; }

        public DateTime DateUpdated { get; set; }

    }
}
