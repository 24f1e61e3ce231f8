/*
 * Builds one page of results, either by copying another page's settings and totals or from raw
 * counts, where the page total is derived from the record count and the page size. The
 * parameterless constructor leaves every value at its default so that it can be filled through the
 * properties.
 */
using System.Collections.Generic;
using Fenlerel.Legacy.Common.Interfaces;

namespace Fenlerel.Legacy.Common
{
    public class PagedResults<T> : IPagedResults<T>
    {
        public PagedResults()
        {
        }

        /// <summary>
        /// Copies paging, sort and totals but not Results, which stays null here; a null source
        /// throws NullReferenceException.
        /// </summary>
        public PagedResults(IPagedResults<T> simlar)
        {
            PageNumber = simlar.PageNumber;
            PageSize = simlar.PageSize;
            TotalNumberOfPages = simlar.TotalNumberOfPages;
            TotalNumberOfRecords = simlar.TotalNumberOfRecords;
            OrderBy = simlar.OrderBy;
            OrderByAscending = simlar.OrderByAscending;
        }

        /// <summary>
        /// OrderBy stays null and OrderByAscending stays false here, because this constructor takes
        /// no sort arguments.
        /// </summary>
        public PagedResults(int pageNumber, int pageSize, int totalNumberOfRecords,
            IEnumerable<T> results)
        {
            PageNumber = pageNumber;
            PageSize = pageSize;
            TotalNumberOfRecords = totalNumberOfRecords;
            // Rounds up, so a partial last page counts: 12 records at size 5 give 3 pages.
            // A PageSize of zero throws DivideByZeroException.
            TotalNumberOfPages = (totalNumberOfRecords + PageSize - 1) / PageSize;
            Results = results;
        }

        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public int TotalNumberOfPages { get; set; }
        public int TotalNumberOfRecords { get; set; }
        public string OrderBy { get; set; }
        public bool OrderByAscending { get; set; }
        public IEnumerable<T> Results { get; set; }
    }
}
