using System;
using System.Collections.Generic;
using System.Globalization;
using Fenlerel.Common.DomainClasses;
using Xunit;

namespace Fenlerel.Tests.Library
{
    // Job 67: schedules and venue time (002/Schedule.cs, 002/ScheduleInstance.cs). Venue zone is Europe/London.
    public class ScheduleTests
    {
        private static DateTime Utc(int y, int mo, int d, int h = 0, int mi = 0)
        {
            return new DateTime(y, mo, d, h, mi, 0, DateTimeKind.Utc);
        }

        private static DateTime Venue(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        // Stored in UTC: 1 Jun to 1 Aug 2024; Monday 09:00-17:00 BST; Wednesday 10:00-10:00 BST; Friday 22:00-02:00 BST (past midnight).
        private static Schedule SummerSchedule()
        {
            return new Schedule
            {
                StartDate = Utc(2024, 6, 1),
                EndDate = Utc(2024, 8, 1),
                MonStart = Utc(2024, 7, 1, 8),
                MonEnd = Utc(2024, 7, 1, 16),
                WedStart = Utc(2024, 7, 3, 9),
                WedEnd = Utc(2024, 7, 3, 9),
                FriStart = Utc(2024, 7, 5, 21),
                FriEnd = Utc(2024, 7, 6, 1),
            };
        }

        [Fact]
        public void Job67_FridayNightWindowMakesInstanceAvailableOnlyInsideIt()
        {
            var instances = new List<ScheduleInstance> { new ScheduleInstance { Schedule = SummerSchedule() } };

            Assert.Equal(ScheduleAction.A, ScheduleInstance.GetScheduleAvailability(instances, Utc(2024, 7, 5, 23, 30)));
            Assert.Equal(ScheduleAction.N, ScheduleInstance.GetScheduleAvailability(instances, Utc(2024, 7, 5, 12)));
        }

        [Theory]
        [InlineData("2024-07-01 12:00", true)]  // Monday, inside the same-day window
        [InlineData("2024-07-01 08:59", false)] // before the day's start
        [InlineData("2024-07-01 17:00", false)] // the end is exclusive
        [InlineData("2024-07-02 01:00", false)] // Tuesday has no window; Monday's does not run past midnight
        [InlineData("2024-07-03 23:00", true)]  // Wednesday, end equal to start: open from the start on
        [InlineData("2024-07-05 22:00", true)]  // Friday, start of a window past midnight
        [InlineData("2024-07-06 01:59", true)]  // Saturday early hours belong to Friday's window
        [InlineData("2024-07-06 02:00", false)] // overspill end is exclusive
        [InlineData("2024-05-31 22:30", false)] // a Friday before StartDate
        [InlineData("2024-08-02 22:30", false)] // a Friday after EndDate
        public void IsScheduleActive_VenueTime_FollowsDateRangeAndDayWindows(string venueTime, bool expected)
        {
            Assert.Equal(expected, SummerSchedule().IsScheduleActive(Venue(venueTime), true));
        }

        [Fact]
        public void IsScheduleActive_UtcInput_IsConvertedToVenueTimeFirst()
        {
            // 08:30 UTC is 09:30 BST, inside Monday's 09:00-17:00 window.
            Assert.True(SummerSchedule().IsScheduleActive(Utc(2024, 7, 1, 8, 30)));
        }

        [Theory]
        [InlineData(true, "2024-05-01 12:00", true)]  // outside the date range
        [InlineData(false, "2024-07-01 12:00", false)] // inside Monday's window
        public void IsScheduleActive_Override_DecidesRegardlessOfDates(bool overrideValue, string venueTime, bool expected)
        {
            var schedule = SummerSchedule();
            schedule.Override = overrideValue;

            Assert.Equal(expected, schedule.IsScheduleActive(Venue(venueTime), true));
        }

        [Theory]
        [InlineData("2024-07-01 12:00", "2024-07-01 13:00")] // BST, UTC+1
        [InlineData("2024-01-15 12:00", "2024-01-15 12:00")] // GMT
        public void UtcAndVenueTime_ConvertBothWaysWithLondonDaylightSaving(string utc, string venue)
        {
            var schedule = new Schedule { StartDate = Utc(2024, 1, 1) };
            var utcTime = DateTime.SpecifyKind(Venue(utc), DateTimeKind.Utc);

            Assert.Equal(Venue(venue), schedule.UTCToVenueTime(utcTime));
            Assert.Equal(utcTime, schedule.VenueToUTCTime(Venue(venue)));
        }

        // Spec: comma-separated instances; first letter a = active schedule, i = inactive, - = no schedule;
        // the rest is the ScheduleAction text.
        [Theory]
        [InlineData(null, ScheduleAction.A)]
        [InlineData("", ScheduleAction.A)]
        [InlineData("iV,aN", ScheduleAction.A)] // any active instance wins
        [InlineData("iV,iN", ScheduleAction.N)] // N beats V
        [InlineData("iV", ScheduleAction.V)]
        [InlineData("iX", ScheduleAction.A)]    // other actions are ignored
        [InlineData("-N", ScheduleAction.A)]    // instances without a Schedule are left out
        public void GetScheduleAvailability_CombinesInstances(string spec, ScheduleAction expected)
        {
            List<ScheduleInstance> instances = null;
            if (spec != null)
            {
                instances = new List<ScheduleInstance>();
                foreach (var item in spec.Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    var schedule = item[0] == '-' ? null : new Schedule { StartDate = Utc(2024, 1, 1), Override = item[0] == 'a' };
                    instances.Add(new ScheduleInstance { Schedule = schedule, ScheduleAction = item.Substring(1) });
                }
            }

            Assert.Equal(expected, ScheduleInstance.GetScheduleAvailability(instances, Utc(2024, 7, 1, 12)));
        }

        [Fact]
        public void GetStartAndEndDateUTCFromInstances_TakesEarliestStartAndLatestEnd()
        {
            var mixed = new List<ScheduleInstance>
            {
                new ScheduleInstance { Schedule = new Schedule { StartDate = Utc(2024, 7, 1), EndDate = Utc(2024, 9, 1) } },
                new ScheduleInstance { Schedule = new Schedule { StartDate = Utc(2024, 6, 1), EndDate = Utc(2024, 8, 1) } },
                new ScheduleInstance { Schedule = new Schedule { StartDate = Utc(2024, 5, 1) } },
                new ScheduleInstance(),
            };
            var openEnded = new List<ScheduleInstance> { new ScheduleInstance { Schedule = new Schedule { StartDate = Utc(2024, 5, 1) } } };

            Assert.Equal<(DateTime?, DateTime?)>((Utc(2024, 5, 1), Utc(2024, 9, 1)), ScheduleInstance.GetStartAndEndDateUTCFromInstances(mixed));
            Assert.Equal<(DateTime?, DateTime?)>((Utc(2024, 5, 1), null), ScheduleInstance.GetStartAndEndDateUTCFromInstances(openEnded));
            Assert.Equal<(DateTime?, DateTime?)>((null, null), ScheduleInstance.GetStartAndEndDateUTCFromInstances(null));
        }
    }
}
