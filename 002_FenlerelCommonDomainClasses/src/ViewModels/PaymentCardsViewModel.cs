/*
 * Saved payment card as shown to the user: a reference, name, type, expiry kept as text, and
 * whether it is the default card.
 */
using System;

namespace Fenlerel.Common.DomainClasses.ViewModels
{
    public class PaymentCardsViewModel
    {
        public Guid PaymentCardsEntityID { get; set; }

        public String Type { get; set; }

        public String CardRef { get; set; }

        public String Name { get; set; }

        public String ExpiryDate { get; set; }

        public bool IsDefault { get; set; }
    }
}
