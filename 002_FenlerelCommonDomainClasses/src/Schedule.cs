/*
 * Decides when a venue schedule is in force from an overall UTC start, an optional end, optional
 * per-weekday start and end times, and an optional override. Before any conversion or test,
 * CacheLocalDates loads the Europe/London time zone and converts every stored UTC value to venue
 * time once. After that, later calls reuse those values. IsScheduleActive compares a moment in
 * venue time with the cached values, including daily spans that run past midnight.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace Fenlerel.Common.DomainClasses
{
    public class Schedule : BaseClass
    {
        public Guid ScheduleEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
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
        /// When not null, IsScheduleActive returns this value directly and skips the date-range and
        /// weekday checks.
        /// </summary>
        public bool? Override { get; set; }

        //Is calculated on demand based on above values

        private DateTime StartDateLocal { get; set; }
        /// <summary>
        /// Null when EndDate is null, meaning the schedule has no end; otherwise it is the end
        /// converted to venue time.
        /// </summary>
        private DateTime? EndDateLocal { get; set; }

        /// <summary>
        /// The start and end day times for each day (0 = Sunday, 1 = Monday, ... 6 = Saturday)
        /// </summary>
        private DateTime?[] DayStartLocal { get; set; } = new DateTime?[7];
        /// <summary>
        /// Indexed like DayStartLocal by (int)DayOfWeek; a slot stays null when that weekday's
        /// stored value is null.
        /// </summary>
        private DateTime?[] DayEndLocal { get; set; } = new DateTime?[7];
        /// <summary>
        /// Null until CacheLocalDates runs; every public method calls that first, so the zone is
        /// set before it is used.
        /// </summary>
        private TimeZoneInfo VenueTimeZone { get; set; }

        /// <summary>
        /// Set only at the end of CacheLocalDates and never cleared, so later changes to StartDate
        /// or the weekday times are not reflected in this instance's local values.
        /// </summary>
        private bool hasCached = false;

        public Schedule() {
            ScheduleEntityID = Guid.NewGuid();
        }

        /// <summary>
        /// Returns the cached arrays themselves, not copies, so a caller that writes into dayStart
        /// or dayEnd changes what IsScheduleActive later tests.
        /// </summary>
        public void GetLocalTimes(out DateTime startDate, out DateTime? endDate, out DateTime?[] dayStart, out DateTime?[] dayEnd)
        {
            CacheLocalDates();
            startDate = StartDateLocal;
            endDate = EndDateLocal;
            dayStart = DayStartLocal;
            dayEnd = DayEndLocal;
        }

        /// <summary>
        /// TimeZoneInfo.ConvertTimeFromUtc throws ArgumentException for a Local-kind value, so pass
        /// a UTC or Unspecified time.
        /// </summary>
        public DateTime UTCToVenueTime(DateTime utcTime) {
            CacheLocalDates();
            return TimeZoneInfo.ConvertTimeFromUtc(utcTime, VenueTimeZone);
        }

        /// <summary>
        /// ConvertTimeToUtc throws ArgumentException for a time that does not exist in the zone,
        /// such as 01:30 on the morning clocks go forward; IsInvalidTime lets callers check first.
        /// </summary>
        public DateTime VenueToUTCTime(DateTime venueTime) {
            CacheLocalDates();
            return TimeZoneInfo.ConvertTimeToUtc(venueTime, VenueTimeZone);
        }

        public bool IsInvalidTime(DateTime venueTime) {
            CacheLocalDates();
            return VenueTimeZone.IsInvalidTime(venueTime);
        }

        /// <summary>
        /// Cache max and min dates based on local time zone option
        /// </summary>
        private void CacheLocalDates()
        {
            // The conversion runs once per instance.
            if (hasCached) return;

            // Where the IANA id is unknown, the lookup throws TimeZoneNotFoundException and the
            // Windows id for the same zone is tried instead.
            try
            {
                VenueTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Europe/London");
            }
            catch (TimeZoneNotFoundException)
            {
                VenueTimeZone = TimeZoneInfo.FindSystemTimeZoneById("GMT Standard Time");
            }

            // StartDate is read as UTC: 11:00 UTC on a summer day becomes 12:00 venue time, while
            // in winter it stays 11:00.
            StartDateLocal = TimeZoneInfo.ConvertTimeFromUtc(StartDate, VenueTimeZone);
            EndDateLocal = EndDate == null ? EndDate : TimeZoneInfo.ConvertTimeFromUtc((DateTime)EndDate, VenueTimeZone);

            // Only TimeOfDay of these values is used later, but the stored date decides the
            // offset: a Monday start stored as 23:30 UTC on a summer date becomes 00:30 local.
            DayStartLocal[1] = MonStart == null ? MonStart : TimeZoneInfo.ConvertTimeFromUtc((DateTime)MonStart, VenueTimeZone);
            DayEndLocal[1] = MonEnd == null ? MonEnd : TimeZoneInfo.ConvertTimeFromUtc((DateTime)MonEnd, VenueTimeZone);

            DayStartLocal[2] = TueStart == null ? TueStart : TimeZoneInfo.ConvertTimeFromUtc((DateTime)TueStart, VenueTimeZone);
            DayEndLocal[2] = TueEnd == null ? TueEnd : TimeZoneInfo.ConvertTimeFromUtc((DateTime)TueEnd, VenueTimeZone);

            DayStartLocal[3] = WedStart == null ? WedStart : TimeZoneInfo.ConvertTimeFromUtc((DateTime)WedStart, VenueTimeZone);
            DayEndLocal[3] = WedEnd == null ? WedEnd : TimeZoneInfo.ConvertTimeFromUtc((DateTime)WedEnd, VenueTimeZone);

            DayStartLocal[4] = ThuStart == null ? ThuStart : TimeZoneInfo.ConvertTimeFromUtc((DateTime)ThuStart, VenueTimeZone);
            DayEndLocal[4] = ThuEnd == null ? ThuEnd : TimeZoneInfo.ConvertTimeFromUtc((DateTime)ThuEnd, VenueTimeZone);

            DayStartLocal[5] = FriStart == null ? FriStart : TimeZoneInfo.ConvertTimeFromUtc((DateTime)FriStart, VenueTimeZone);
            DayEndLocal[5] = FriEnd == null ? FriEnd : TimeZoneInfo.ConvertTimeFromUtc((DateTime)FriEnd, VenueTimeZone);

            DayStartLocal[6] = SatStart == null ? SatStart : TimeZoneInfo.ConvertTimeFromUtc((DateTime)SatStart, VenueTimeZone);
            DayEndLocal[6] = SatEnd == null ? SatEnd : TimeZoneInfo.ConvertTimeFromUtc((DateTime)SatEnd, VenueTimeZone);

            // Sunday goes in slot 0 because DayOfWeek.Sunday is 0, matching how IsScheduleActive
            // indexes these arrays.
            DayStartLocal[0] = SunStart == null ? SunStart : TimeZoneInfo.ConvertTimeFromUtc((DateTime)SunStart, VenueTimeZone);
            DayEndLocal[0] = SunEnd == null ? SunEnd : TimeZoneInfo.ConvertTimeFromUtc((DateTime)SunEnd, VenueTimeZone);

            // Set last, so if a conversion throws, the next call retries the whole cache.
            hasCached = true;
        }

        /// <summary>
        /// With the default flag, the input goes through ToUniversalTime (which treats Local and
        /// Unspecified kinds as machine-local time) and is then converted to venue time; pass true
        /// when dateTimeIn is already venue time.
        /// </summary>
        public bool IsScheduleActive(DateTime dateTimeIn, bool dateTimeIsInVenueTime = false) {
            CacheLocalDates();

            var now = dateTimeIsInVenueTime ? dateTimeIn :  TimeZoneInfo.ConvertTimeFromUtc(dateTimeIn.ToUniversalTime(), VenueTimeZone);

            // Override wins even for a moment outside the StartDate to EndDate range.
            if (Override != null)
                return (bool)Override;


            // Test if the current day and time is before the start or after the end
            if (now < StartDateLocal || (EndDateLocal != null && now >= EndDateLocal))
            {
                // The start is inclusive and the end exclusive: with an end of 18:00, a moment at
                // exactly 18:00 is already inactive.
                return false;
            }

            System.DayOfWeek dayOfWeek = now.DayOfWeek;
            // Minutes since local midnight, truncated: 14:45:59 gives 885.
            var theTime = (int)now.TimeOfDay.TotalMinutes; // total elapsed minutes

            // If start and end times exist, check if time within today
            if (DayStartLocal[(int)dayOfWeek] != null && DayEndLocal[(int)dayOfWeek] != null)
            {
                // Today matches when the time is at or after the start and either before the end,
                // or the end is at or before the start (a span past midnight). For a Friday slot
                // of 18:00 to 02:00 at 23:00, 1380 >= 1080 and 02:00 <= 18:00, so the result is
                // true. Start equal to end counts as a full 24 hours.
                if (theTime >= DayStartLocal[(int)dayOfWeek].Value.TimeOfDay.TotalMinutes
                    && (DayEndLocal[(int)dayOfWeek].Value.TimeOfDay <= DayStartLocal[(int)dayOfWeek].Value.TimeOfDay || theTime < DayEndLocal[(int)dayOfWeek].Value.TimeOfDay.TotalMinutes))
                {
                    return true;
                }
            }

            // This test is for the overspill at the end of a day.
            dayOfWeek = now.AddDays(-1).DayOfWeek; // we need to consider yesterday for the overspill condition.
            // Yesterday's slot covers today's early hours only when it wraps midnight. With Friday
            // 18:00 to 02:00, Saturday 01:30 gives 90 < 120, which is active; at 02:00 the value
            // is 120, which is inactive.
            if (DayStartLocal[(int)dayOfWeek] != null && DayEndLocal[(int)dayOfWeek] != null)
            {
                if (DayEndLocal[(int)dayOfWeek].Value.TimeOfDay.TotalMinutes <= DayStartLocal[(int)dayOfWeek].Value.TimeOfDay.TotalMinutes
                    && theTime < DayEndLocal[(int)dayOfWeek].Value.TimeOfDay.TotalMinutes)
                {
                    return true;
                }
            }

            // Reached when neither window holds, including any weekday whose start or end is null.
            return false;
        }

    }
}
