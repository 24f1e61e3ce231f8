/*
 * Schedule visibility states with aliases: Open, Closed and NoBookings share values with A, V and
 * N, so for example Preorder equals V.
 */
namespace Fenlerel.Common.DomainClasses
{
    using System.ComponentModel;

    public enum ScheduleAction
    {
        [Description("Not Visible")]
        N,
        [Description("Visible but Unavailable")]
        V,
        [Description("Available")]
        A,
        Open = A, OPEN = A, CollectionOnly = A,
        Closed = V, Close = V, Preorder = V,
        NoBookings = N, REMOVED = N
    }
}
