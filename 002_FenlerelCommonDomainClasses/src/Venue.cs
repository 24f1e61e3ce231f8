/*
 * Venue record with its settings: contact and social details, images, service and payment
 * switches, order limits, service-charge values, fees, location, legal text, and collections of
 * its events and terminals. Both constructors assign a new random VenueEntityID and start the
 * venue inactive, so it has to be switched on explicitly. The name constructor only adds Name.
 */
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses
{
    public class Venue : BaseClass
    {
        public Venue()
        {
            VenueEntityID = Guid.NewGuid();
            IsActive = false;
        }
        public Venue(string name)
        {
            VenueEntityID = Guid.NewGuid();
            Name = name;
            IsActive = false;
        }

        /// <summary> PRIMARY KEY </summary>
        public System.Guid VenueEntityID {get; set;}

        /// <summary> FOREIGN KEY </summary>
        public System.Guid DivisionEntityID {get; set;}
        public string Name {get; set;}
        public string Description {get; set;}
        public string EmailContent { get; set; }
        public string Phone {get; set;}
        public string Email {get; set;}
        public string Website {get; set;}
        public string Twitter {get; set;}
        public string Facebook {get; set;}
        public string Image {get; set;}
        public string ThumbnailImage {get; set;}
        public bool MenuServiceStatus {get; set;}
        public bool PaymentServiceStatus {get; set;}
        /// <summary>
        /// Order limits: MaxOrderValue is a decimal amount, while MaxPendingOrders and
        /// MaxProximityKm are whole numbers.
        /// </summary>
        public decimal MaxOrderValue {get; set;}
        public int MaxPendingOrders {get; set;}
        public int MaxProximityKm {get; set;}
        public bool OrderServiceStatus {get; set;}
        public bool KitchenServiceStatus {get; set;}
        public bool AllowCollectionStatus {get; set;}
        public bool TableServiceStatus {get; set;}
        public bool TableServiceNumbersStatus {get; set;}
        public bool AcceptCashPayments {get; set;}
        public bool AcceptCardPayments {get; set;}
        public string ServiceChargeText {get; set;}
        /// <summary>
        /// The service-charge default, minimum and step are decimals, and they sit next to two
        /// flags named for table service and collection.
        /// </summary>
        public decimal ServiceChargeDefault {get; set;}
        public decimal ServiceChargeMin {get; set;}
        public decimal ServiceChargeIncrements {get; set;}
        public bool ServiceChargeTableService { get; set; }
        public bool ServiceChargeCollection { get; set; }
        public decimal Fee { get; set; }
        public decimal ChargeBack { get; set; }
        public bool VisibleVenue {get; set;}
        public string OrderingServiceStoreId {get; set; }
        public string PaymentServiceStoreId { get; set; }
        public bool FirstDataStatus {get; set;}
        public bool AlwaysShowEvents { get; set; }
        public string TermsAndConditions { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Coordinates are doubles; Long here is a property name, not the type.
        /// </summary>
        public double Lat { get; set; }
        public double Long { get; set; }
        public string Address { get; set; }
        public string VATNo { get; set; }
        public DateTime DateValidFrom { get; set; }
        public string Terms { get; set; }
        public string Marketing { get; set; }
        public string CompanyNumber { get; set; }

        /// <summary>
        /// These virtual collections are not created by either constructor, so they stay null until
        /// assigned or loaded.
        /// </summary>
        public virtual ICollection<Event> Event { get; set; }
        public virtual ICollection<Terminal> Terminal { get; set; }
    }
}
