/*
 * Links a schedule to a target entity at a venue with an action code, and offers static helpers
 * over a collection of such links. The helpers find the earliest start and latest end, borrow the
 * first attached schedule's time zone conversion, and split links into active and inactive at a
 * moment. From that split they decide an availability of A, N or V. Every helper skips links whose
 * Schedule is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Fenlerel.Common.DomainClasses
{
    public class ScheduleInstance: BaseClass
    {
        public Guid ScheduleInstanceEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public Guid ScheduleEntityID { get; set; }
        public Guid TargetEntityID { get; set; }
        public string ScheduleAction { get; set; }


        public virtual Schedule Schedule { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ScheduleInstance() {
			// New links default to "N", the action GetScheduleAvailability ranks first among
			// inactive links.
			this.ScheduleAction = "N";
            ScheduleInstanceEntityID = Guid.NewGuid();
        }

       /// <summary>
       /// The copy keeps the same ScheduleInstanceEntityID and shares the same Schedule object,
       /// including its cached local times.
       /// </summary>
       public ScheduleInstance ShallowCopy()
        {
            return (ScheduleInstance)this.MemberwiseClone();
        }

        /// <summary>
        /// Returns the earliest StartDate and latest EndDate in stored UTC. Ends come only from
        /// schedules that have one, so endDate stays null if none do, even when some schedules are
        /// open-ended. Starts of 10:00 and 08:00 with ends of 20:00 and none give (08:00, 20:00);
        /// null or empty input gives (null, null).
        /// </summary>
        public static (DateTime? startDate, DateTime? endDate) GetStartAndEndDateUTCFromInstances(ICollection<ScheduleInstance> scheduleInstances) {
            DateTime? startDate = null;
            DateTime? endDate = null;

            if (scheduleInstances != null && scheduleInstances.Count > 0) {
                foreach (var si in scheduleInstances) {
                    if (si.Schedule != null) {
                        if (startDate == null || startDate.Value > si.Schedule.StartDate) {
                            startDate = si.Schedule.StartDate;
                        }

                        if (si.Schedule.EndDate.HasValue) {
                            // The current end is replaced only by a strictly later one.
                            if (endDate != null && !(endDate.Value < si.Schedule.EndDate.Value)) continue;
                            endDate = si.Schedule.EndDate.Value;
                        }
                    }
                }
            }

            return (startDate, endDate);
        }

        /// <summary>
        /// Takes the first link with a schedule in the collection's enumeration order; only that
        /// schedule's time zone is used for the conversions below.
        /// </summary>
        private static Schedule GetFirstSchedule(ICollection<ScheduleInstance> scheduleInstances) {
            if (scheduleInstances == null) return null;
            return scheduleInstances.FirstOrDefault(si => si.Schedule != null)?.Schedule;
        }

        /// <summary>
        /// Returns null when no link has a schedule, so callers must handle a missing conversion.
        /// </summary>
        public static DateTime? UTCToVenueTime(ICollection<ScheduleInstance> scheduleInstances, DateTime utcTime) {
            var schedule = GetFirstSchedule(scheduleInstances);
            if (schedule == null) return null;
            return schedule.UTCToVenueTime(utcTime);
        }

        public static DateTime? VenueToUTCTime(ICollection<ScheduleInstance> scheduleInstances, DateTime venueTime) {
            var schedule = GetFirstSchedule(scheduleInstances);
            if (schedule == null) return null;
            return schedule.VenueToUTCTime(venueTime);
        }

        //Return active scheduleInstances first-then inactive scheduleinstances
        public static (ICollection<ScheduleInstance> activeScheduleInstances, ICollection<ScheduleInstance> inActiveScheduleInstances) TestScheduleInstances(ICollection<ScheduleInstance> scheduleInstances, DateTime testDate, bool dateTimeIsInVenueTime = false) {
            // Both lists are returned even for null input; links without a schedule land in
            // neither list, so the two counts can add up to less than the input count.
            ICollection<ScheduleInstance> activeInstances = new List<ScheduleInstance>();
            ICollection<ScheduleInstance> inActiveInstances = new List<ScheduleInstance>();

            if (scheduleInstances != null) {
                foreach (var si in scheduleInstances) {
                    if (si.Schedule != null) {
                        if (si.Schedule.IsScheduleActive(testDate, dateTimeIsInVenueTime)) {
                            activeInstances.Add(si);
                        } else {
                            inActiveInstances.Add(si);
                        }
                    }
                }
            }

            return (activeInstances, inActiveInstances);
        }

        //determine the "availability" for the given date (or in venue time equivalent) based
        //on the scheduleInstances as follows:
        //If at least one scheduleInstance is active then "available" is returned - this always overrides over settings.
        //If all scheduleInstances are not active then "N" is returned if any of them has action "N", otherwise "V" if any has action "V".
        //If there are no scheduleInstances then "available" is returned.
        public static ScheduleAction GetScheduleAvailability(ICollection<ScheduleInstance> scheduleInstances) => GetScheduleAvailability(scheduleInstances, DateTime.Now);

        /// <summary>
        /// Three inactive links with actions V, N and V give N, even though V comes first. One
        /// active link gives A without reading any actions. An action string other than N or V
        /// counts toward neither flag. A collection whose links all lack schedules also gives A.
        /// The one-argument overload passes DateTime.Now, which is then converted through UTC.
        /// </summary>
        public static ScheduleAction GetScheduleAvailability(ICollection<ScheduleInstance> scheduleInstances, DateTime dateTime, bool dateTimeIsInVenueTime = false) {
            var N = false;
            var V = false;

            if (scheduleInstances != null) {
                (var activeInstances, var inActiveInstances) = TestScheduleInstances(scheduleInstances, dateTime, dateTimeIsInVenueTime);
                // Actions are read only when nothing is active and at least one link was tested.
                if (activeInstances.Count == 0 && inActiveInstances.Count > 0) {
                    foreach (var si in inActiveInstances) {
                        if (si.ScheduleAction == "N") {N = true;}
                        else if (si.ScheduleAction == "V") {V = true;}
                    }
                }
            }

            // N is checked before V, so N wins when both occur.
            if (N) return Fenlerel.Common.DomainClasses.ScheduleAction.N;
            if (V) return Fenlerel.Common.DomainClasses.ScheduleAction.V;
            return Fenlerel.Common.DomainClasses.ScheduleAction.A;
        }
    }
}
