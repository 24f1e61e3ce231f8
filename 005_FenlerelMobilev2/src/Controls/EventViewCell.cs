using Xamarin.Forms;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// An event of a venue: its name and when it starts (venue time, from its schedule).
    /// </summary>
    public class EventViewCell : ViewCell
    {
        public static readonly BindableProperty EventProperty =
            BindableProperty.Create(nameof(Event), typeof(EventResponse), typeof(EventViewCell), null);

        public EventViewCell()
        {
            View = CellViews.Stack(
                CellViews.Label(this, "Event.Name"),
                CellViews.Label<EventResponse>(this, nameof(Event), StartText, Color.Gray));
        }

        public EventResponse Event
        {
            get { return (EventResponse)GetValue(EventProperty); }
            set { SetValue(EventProperty, value); }
        }

        /// <summary>
        /// "Starts …" from the earliest schedule start; empty for an event without a schedule.
        /// </summary>
        private static string StartText(EventResponse item)
        {
            var start = ScheduleInstance.GetStartAndEndDateUTCFromInstances(item.ScheduleInstances).startDate;
            var venueStart = start == null ? null : ScheduleInstance.UTCToVenueTime(item.ScheduleInstances, start.Value);
            return venueStart == null ? "" : "Starts " + CellViews.Date(venueStart);
        }
    }
}
