using System;

namespace Fenlerel.Common.DataEntities
{
    public partial class OrderItemEntity : BaseEntity
    {

        /// <summary>
        /// A new item always has a Product instance, so reading product or category details does
        /// not hit null before loading.
        /// </summary>
        public OrderItemEntity()
        {
            //if we ganna work on the Order
            //and want to see GetProduct,GetCategory we have to have instance
            Product = new ProductEntity();
        }

        public Guid OrderItemEntityID { get; set; }
        public Guid OrderEntityID { get; set; }
        /// <summary>
        /// Nullable, so ProductDescription and ProductOption keep the item readable when no product
        /// is linked.
        /// </summary>
        public Guid? ProductEntityID { get; set; }
        public string ProductDescription { get; set; }
        public string ProductOption { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// Price stored on the item, so later product price changes do not alter past orders.
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// Tag name copied as text rather than linked.
        /// </summary>
        public string AccountingTag { get; set; }

        //navigation properties
        public virtual ProductEntity Product { get; set; }

    }
}
