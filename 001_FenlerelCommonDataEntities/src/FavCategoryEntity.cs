/*
 * Links a user to a favourite category by storing both IDs alongside the BaseEntity timestamps.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public partial class FavCategoryEntity : BaseEntity
    {
        public Guid FavCategoryEntityID { get; set; }
        public Guid CategoryEntityID { get; set; }
        public Guid UserEntityID { get; set; }
    }
}
