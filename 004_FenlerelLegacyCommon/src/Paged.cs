/*
 * Holds a list query's paging and sort choices, either given in full or defaulted to pages of five
 * rows, ascending, with an empty sort column name.
 */
using Fenlerel.Legacy.Common.Interfaces;

namespace Fenlerel.Legacy.Common
{
    public class Paged : IPaged
    {
        public Paged()
        {
            PageNumber = 0;
            PageSize = 5;
            OrderBy = string.Empty;
            OrderByAscending = true;
        }

        /// <summary>
        /// Stores the arguments as given, with no range check on the page values and no null check
        /// on orderBy.
        /// </summary>
        public Paged(int pageNumber, int pageSize, string orderBy, bool orderByAscending)
        {
            PageNumber = pageNumber;
            PageSize = pageSize;
            OrderBy = orderBy;
            OrderByAscending = orderByAscending;
        }

        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public string OrderBy { get; set; }
        public bool OrderByAscending { get; set; }
    }
}
