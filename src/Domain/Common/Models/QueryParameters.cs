namespace MembershipPortal.Domain.Common.Models;

public class QueryParameters
{
    public string? SearchTerm { get; set; }
    public Dictionary<string, string> Filters { get; set; } = new();
    public string? SortBy { get; set; }
    public bool SortDescending { get; set; }
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 10;

    /// <summary>Rows before the requested page; pages count from 1.</summary>
    public int Skip => (Page - 1) * PageSize;
}
