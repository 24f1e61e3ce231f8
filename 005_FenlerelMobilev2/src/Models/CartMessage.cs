/*
 * Messenger payload for cart changes that carries a ReasonCode and the venue id, plus the product
 * id when a single product's quantity changed.
 */
using System;
using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.Models
{
    public class CartMessage : MvxMessage
    {
        public enum ReasonCode
        {
            QuantityChanged,
            Cleared,
        }
        /// <summary>
        /// Accepts only Cleared, and any other reason throws ArgumentException. ProductId is left
        /// as Guid.Empty.
        /// </summary>
        public CartMessage(object sender, ReasonCode reason, Guid venueId)
            : base(sender)
        {
            if (reason != ReasonCode.Cleared)
            {
                throw new ArgumentException("Constructor only valid for ReasonCode==Cleared");
            }

            Reason = reason;
            VenueId = venueId;
        }
        /// <summary>
        /// This overload accepts any reason, Cleared included, without checking it.
        /// </summary>
        public CartMessage(object sender, ReasonCode reason, Guid venueId, Guid productId)
            : base(sender)
        {
            Reason = reason;
            VenueId = venueId;
            ProductId = productId;
        }

        public ReasonCode Reason { get; private set; }
        public Guid ProductId { get; private set; }
        public Guid VenueId { get; private set; }
    }
}
