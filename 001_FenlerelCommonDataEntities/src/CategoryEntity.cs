/*
 * A category record with a display name, a thumbnail, an active flag and an Ordinal used for
 * ordering, linked to venue categories through a navigation property.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public partial class CategoryEntity : BaseEntity
    {

        public CategoryEntity()
        {
            CategoryEntityID = new Guid();
        }

        public Guid CategoryEntityID { get; set; }
        public string Name { get; set; }
        public string  Thumbnail { get; set; }
        public bool  IsActive { get; set; }
        public int Ordinal { get; set; }

        public virtual VenueCategoriesEntity VenueCategories { get; set; }

    }
}
