/*
 * Links a user to a category, with a stored name and thumbnail; the constructor generates the
 * link's own key.
 */
using System;

namespace Fenlerel.Common.DomainClasses
{
    public class FavCategory : BaseClass
    {
        public FavCategory() { 
            FavCategoryEntityID = Guid.NewGuid();
        }
        public Guid FavCategoryEntityID { get; set; }

        public Guid CategoryEntityID { get; set; }
        public Guid UserEntityID { get; set; }
        public string Name { get; set; }
        public string Thumbnail { get; set; }
    }
}
