/*
 * Delivery modes as one-letter members with Description display names, followed by aliases. Each
 * alias shares its letter's value, so Counter, TakeAway and A are equal. ToString on such a value
 * may return any of the names that share it.
 */
using System.ComponentModel;

namespace Fenlerel.Common.DomainClasses
{
	public enum OrderDelivery
	{
		[Description("Take away")]
		A,
		[Description("Collect at bar")]
		C,
		[Description("Table service")]
		T,
        [Description("Seat delivery")]
        S,
        [Description("Pre order")]
		P,
        [Description("Delivery")]
        D,
        [Description("Room service")]
        R,
        [Description("Ticket service")]
        K,
        TakeAway = A, Counter = A, CounterService = A,
        CollectAtBar = C, Bar = C, ServicePoint = C,
        TableService = T, Table = T,
        SeatDelivery = S, Seat = S,
        Preordered = P, CollectionPoint = P,
        Delivery = D, RoomDelivery = D, Address = D,
        RoomService = R, Room = R, Other = R,
        Ticket = K, PTicket = K, GetEnRoute = K
    }
}
