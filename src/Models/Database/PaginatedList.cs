/*
 * Counts the query, then fetches one page with Skip and Take, so the source runs twice against the
 * database.
 */
using Microsoft.EntityFrameworkCore;

namespace belmerel.Models.Database;

/// <summary>One page of a query, with the numbers a pager needs.</summary>
public class PaginatedList<T>
{
    public List<T> Items { get; }
    public int PageIndex { get; }
    public int TotalPages { get; }
    public int TotalCount { get; }

    public PaginatedList(List<T> items, int count, int pageIndex, int pageSize)
    {
        Items = items;
        TotalCount = count;
        PageIndex = pageIndex;
        // For example, 25 rows at 10 per page give 3 pages, while 0 rows still give 1, so a pager
        // always has page 1.
        TotalPages = Math.Max(1, (int)Math.Ceiling(count / (double)pageSize));
    }

    public static async Task<PaginatedList<T>> CreateAsync(IQueryable<T> source, int pageIndex, int pageSize)
    {
        // A page of 0 or below becomes 1. A page past the end returns no items but keeps its
        // index.
        pageIndex = Math.Max(pageIndex, 1);
        var count = await source.CountAsync();
        var items = await source.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToListAsync();
        return new PaginatedList<T>(items, count, pageIndex, pageSize);
    }
}
