/*
 * A named venue schedule with a start date, an optional end date and an optional start and end
 * time for each weekday, plus a repeat code and an optional override flag.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class ScheduleEntity : BaseEntity
    {
        public Guid ScheduleEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Each day has its own nullable pair, so a day can be left without hours.
        /// </summary>
        public DateTime? MonStart { get; set; }
        public DateTime? MonEnd { get; set; }
        public DateTime? TueStart { get; set; }
        public DateTime? TueEnd { get; set; }
        public DateTime? WedStart { get; set; }
        public DateTime? WedEnd { get; set; }
        public DateTime? ThuStart { get; set; }
        public DateTime? ThuEnd { get; set; }
        public DateTime? FriStart { get; set; }
        public DateTime? FriEnd { get; set; }
        public DateTime? SatStart { get; set; }
        public DateTime? SatEnd { get; set; }
        public DateTime? SunStart { get; set; }
        public DateTime? SunEnd { get; set; }
        public string Repeat { get; set; }
        /// <summary>
        /// A nullable bool, so it holds true, false or unset.
        /// </summary>
        public bool? Override { get; set; }

        public ScheduleEntity()
        {
            // New schedules get the repeat code "W" unless the caller sets another.
            Repeat = "W";
        }
    }
}
