namespace Fenlerel.Legacy.Common.Interfaces
{
    /// <summary>
    /// Paging and sort request; PageNumber starts at 0 in the Paged defaults.
    /// Paging and sort options shared by list queries; OrderBy names the sort column.
    /// </summary>
    public interface IPaged
    {
        int PageNumber { get; set; }
        int PageSize { get; set; }
        string OrderBy { get; set; }
        bool OrderByAscending { get; set; }
    }
}
