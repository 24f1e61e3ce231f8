/*
 * Describes one page of query results: its paging and sort settings, the totals of records and
 * pages, and that page's items.
 */
using System.Collections.Generic;

namespace Fenlerel.Legacy.Common.Interfaces
{
    public interface IPagedResults<T>
    {
        int PageNumber { get; set; }
        int PageSize { get; set; }
        int TotalNumberOfPages { get; set; }
        int TotalNumberOfRecords { get; set; }
        string OrderBy { get; set; }
        bool OrderByAscending { get; set; }
        IEnumerable<T> Results { get; set; }
    }
}
