/*
 * Full venue model sent as a BaseResponse: identity, texts, contact links, flags, server time,
 * coordinates, distance in two forms, tags, category ids, schedules, terminals, events and company
 * details. Only Id and Name carry JsonProperty names, and the rest serialize under their own
 * property names. It mixes domain lists (schedule, terminal and event types) with single
 * TerminalEntity and EventEntity objects, so serializing it also writes those objects.
 */
namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class VenueResponse : BaseResponse
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        public string Description { get; set; }
        public string Image { get; set; }
        public string ThumbnailImage { get; set; }
        public string Email { get; set; }
        public string Facebook { get; set; }
        public string Phone { get; set; }
        public string Twitter { get; set; }
        public string Website { get; set; }
        public string TermsAndConditions { get; set; }

        public bool IsActive { get; set; }
        public bool AlwaysShowEvents { get; set; }

        public DateTime ServerTime { get; set; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>
        /// Distance is text and DistanceMeters is the number; nothing here keeps the two in step.
        /// </summary>
        public string Distance { get; set; }

        public double DistanceMeters { get; set; }

        public List<string> Tags { get; set; }

        public List<Guid> Categories { get; set; }

        public virtual System.Collections.Generic.IList<ScheduleInstance> ScheduleInstances { get; set; }
        public virtual System.Collections.Generic.IList<Schedule> Schedules { get; set; }

        public virtual System.Collections.Generic.List<Terminal> Terminals { get; set; }
        public virtual System.Collections.Generic.IList<Event> Events { get; set; }

        /// <summary>
        /// These counts are stored apart from the Events and Terminals lists, so they can differ
        /// from the list lengths.
        /// </summary>
        public int EventCount { get; set; }
        public int TerminalCount { get; set; }

        public virtual Fenlerel.Common.DataEntities.TerminalEntity Terminal { get; set; }

        public virtual Fenlerel.Common.DataEntities.EventEntity Event { get; set; }

        public string EmailContent { get; set; }

        public string Address { get; set; }

        public string VATNo { get; set; }
        public string CompanyNumber { get; set; }

    }





}
