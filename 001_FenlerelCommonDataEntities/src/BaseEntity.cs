/*
 * Base class that gives entities three timestamps, filled either from the local clock or from
 * caller-supplied values, depending on which constructor runs.
 */
using System;


namespace Fenlerel.Common.DataEntities
{
    public class BaseEntity
    {
        public BaseEntity()
        {
            // Each DateTime.Now call reads the clock separately, so the three stamps can differ by
            // a few ticks.
            DateOccurred = DateTime.Now;
            DateAdded = DateTime.Now;
            DateUpdated = DateTime.Now;
        }

        public BaseEntity(DateTime _DateOccurred, DateTime _DateAdded, DateTime _DateUpdated)
        {
            DateOccurred = _DateOccurred;
            DateAdded = _DateAdded;
            DateUpdated = _DateUpdated;
        }

        /// <summary>
        /// Keeps the supplied occurrence and creation times but stamps DateUpdated with the current
        /// local time.
        /// </summary>
        public BaseEntity(DateTime _DateOccurred, DateTime _DateAdded)
        {
            DateOccurred = _DateOccurred;
            DateAdded = _DateAdded;
            DateUpdated = DateTime.Now;
        }

        public DateTime DateOccurred { get; set; }
        public DateTime DateAdded { get; set; }
        public DateTime DateUpdated { get; set; }
    }
}
