/*
 * Builds relative API paths by inserting ids or coordinates into fixed templates. Only the
 * venues-home path formats numbers, and it does so with the invariant culture. None of the values
 * are URL-escaped.
 */
using System.Globalization;

namespace Fenlerel.Mobile.v2.Helpers
{
    /// <summary>
    /// Builds the endpoint paths that take ids or coordinates; paths are relative to the base URL.
    /// </summary>
    public static class EndPointHelper
    {
        /// <summary>
        /// The invariant culture keeps "." as the decimal separator, so 51.5 stays "51.5" even on a
        /// device set to a comma culture. A null categoryId leaves an empty "categoryId=" at the
        /// end.
        /// </summary>
        public static string GenerateGetVenuesHomeEndPoint(double lat, double lng, string categoryId) =>
            string.Format(CultureInfo.InvariantCulture, "api/mobile/venues?latitude={0}&longitude={1}&categoryId={2}", lat, lng, categoryId);

        /// <summary>
        /// Interpolation inserts the id as given, so a null id leaves an empty segment, as in
        /// "api/mobile/venues//terminals".
        /// </summary>
        public static string GenerateGetTerminalsEndPoint(string venueId) => $"api/mobile/venues/{venueId}/terminals";

        public static string GenerateGetTerminalsForEventEndPoint(string eventId) => $"api/mobile/events/{eventId}/terminals";

        public static string GenerateGetTerminalByIdEndpoint(string terminalId) => $"api/mobile/terminals/{terminalId}";

        public static string GenerateGetEventsEndPoint(string venueId) => $"api/mobile/venues/{venueId}/events";

        /// <summary>
        /// Goes to the menu-legacy path and takes no event, unlike GenerateGetMenuEndpoint.
        /// </summary>
        public static string GenerateGetMenuEndpointOld(string terminalId) => $"api/mobile/terminals/{terminalId}/menu-legacy";

        /// <summary>
        /// The event goes in the query string, so a null eventId gives "?eventId=" with no value,
        /// while terminalId fills a path segment.
        /// </summary>
        public static string GenerateGetMenuEndpoint(string terminalId, string eventId) => $"api/mobile/terminals/{terminalId}/menu?eventId={eventId}";

        public static string GenerateGetScheduleInstancesForTargetIdEndpoint(string targetId) => $"api/mobile/schedule-instances/{targetId}";

        /// <summary>
        /// Follows the same terminal-path-plus-eventId-query shape as the menu and tables paths.
        /// </summary>
        public static string GenerateGetTerminalTimeSlotsEndpoint(string terminalId, string eventId) => $"api/mobile/terminals/{terminalId}/slots?eventId={eventId}";

        public static string GenerateGetTablesForTerminalAndEventEndpoint(string terminalId, string eventId) => $"api/mobile/terminals/{terminalId}/tables?eventId={eventId}";

        public static string GenerateGetSchedulesForVenueEndpoint(string venueId) => $"api/mobile/venues/{venueId}/schedules";

        public static string GenerateGetScheduleInstancesForVenueEndpoint(string venueId) => $"api/mobile/venues/{venueId}/schedule-instances";
    }
}
