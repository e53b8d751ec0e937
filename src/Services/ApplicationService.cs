/*
 * Answers the public site-data requests with ResultDto results. Settings come from the config
 * repository, active banners come through EF, and documents, FAQ categories and items and popups
 * come through raw SQL on the SQLite store. Every SQL read goes through Rows, which opens a new
 * connection per call and turns each row into a column-to-value dictionary. The methods that only
 * read through Rows run synchronously and wrap their results in completed tasks. Document and
 * category codes must parse as integers; otherwise the method fails before any query runs.
 */
using belmerel.Data;
using belmerel.DTOs.Response;
using belmerel.Repository;
using belmerel.Services.IServices;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace belmerel.Services;

/// <summary>
/// The site data the admin pages store: documents, FAQ and popups from the SQL pages' store (a
/// document's or category's code is its id), banners from EF, settings from the Config table.
/// </summary>
public class ApplicationService(IConfigRepository configRepository) : IApplicationService
{
    /// <summary>The public settings: all but the token and mail server secrets.</summary>
    public Task<ResultDto> ConfigAsync() => Task.FromResult(ResultDto.Success(configRepository.GetAll()
        .Where(config => !config.Key.StartsWith("jwt:") && !config.Key.StartsWith("smtp:"))
        .ToDictionary()));

    /// <summary>
    /// Fails when the code is not an integer or when the query does not return exactly one row; the
    /// list pattern [var row] matches only a one-element list.
    /// </summary>
    public Task<ResultDto> DocumentAsync(string code) => Task.FromResult(!int.TryParse(code, out int id)
        ? ResultDto.Fail("문서를 찾을 수 없습니다.")
        : Rows("SELECT id,Title,Version,Content,CTime FROM document WHERE id = $id", ("id", id)) is [var row]
            ? ResultDto.Success(row)
            : ResultDto.Fail("문서를 찾을 수 없습니다."));

    public Task<ResultDto> FaqCategoriesAsync() =>
        Task.FromResult(ResultDto.Success(Rows("SELECT id,Name,CTime FROM category ORDER BY id")));

    public Task<ResultDto> FaqAsync(string code, string? search)
    {
        // Confirms the category exists first, so an unknown category fails instead of returning an
        // empty list.
        if (!int.TryParse(code, out int id) || Rows("SELECT id FROM category WHERE id = $id", ("id", id)).Count == 0)
            return Task.FromResult(ResultDto.Fail("FAQ 분류를 찾을 수 없습니다."));

        string sql = "SELECT id,CategoryID,Title,Description,Content,UTime,CTime FROM item WHERE CategoryID = $id";
        if (!string.IsNullOrEmpty(search))
            sql += " AND (Title LIKE $search OR Description LIKE $search OR Content LIKE $search)";
        // The search parameter is always passed, but Rows binds it only when $search appears,
        // which happens only when the LIKE clause was appended. For search "abc" the bound value
        // is "%abc%", a substring match in title, description or content.
        return Task.FromResult(ResultDto.Success(Rows(sql + " ORDER BY id", ("id", id), ("search", $"%{search}%"))));
    }

    public Task<ResultDto> PopupAsync() =>
        Task.FromResult(ResultDto.Success(Rows("SELECT id,Title,Message,CTime FROM popup ORDER BY id")));

    public async Task<ResultDto> BannerAsync(string code)
    {
        using var context = ContextFactory.Create;
        var position = await context.BannerPosition.FirstOrDefaultAsync(p => p.Code == code && p.IsActive);
        if (position is null) return ResultDto.Fail("배너 위치를 찾을 수 없습니다.");

        // A null StartAt or EndAt leaves that side open, both bounds are inclusive, and the
        // comparison uses local time.
        var now = DateTime.Now;
        var items = await context.BannerItem
            .Where(i => i.PositionID == position.ID && i.IsActive && (i.StartAt == null || i.StartAt <= now) && (i.EndAt == null || i.EndAt >= now))
            .OrderBy(i => i.Order)
            .Select(i => new { i.ID, i.Subject, i.Image, i.Width, i.Height, i.Link, i.Order, i.StartAt, i.EndAt })
            .ToListAsync();
        return ResultDto.Success(new { position.Code, position.Subject, items });
    }

    /// <summary>The rows of a query on the SQL pages' store, as column name and value.</summary>
    private static List<Dictionary<string, object?>> Rows(string sql, params (string Name, object Value)[] parameters)
    {
        var database = new Database(HttpContextGetter.HttpContext!, false);
        using var conn = database.Connect();
        conn.Open();
        using var exec = conn.CreateCommand();
        exec.CommandText = sql;
        // Parameters whose placeholder is missing from the SQL are skipped, so callers can pass
        // optional ones unconditionally.
        foreach (var (name, value) in parameters)
            if (sql.Contains("$" + name)) exec.Parameters.Add(database.NewParam(name, value));
        using SqliteDataReader reader = exec.ExecuteReader();
        var rows = new List<Dictionary<string, object?>>();
        while (reader.Read())
            rows.Add(Enumerable.Range(0, reader.FieldCount)
                .ToDictionary(reader.GetName, i => reader.IsDBNull(i) ? null : reader.GetValue(i)));
        return rows;
    }
}
