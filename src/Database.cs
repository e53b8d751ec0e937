/*
 * Builds and runs the page store's SQL. Each search joins a base SELECT with an optional WHERE
 * built from the query string or route, then adds a checked ORDER BY and LIMIT/OFFSET paging. The
 * returned reader owns the connection it was opened on. Each Count method takes the same filter as
 * its search, so a pager's total matches the rows. EnsureCreated runs once at start, and Query
 * reads a single row into a dictionary.
 */
using System.Data;
using Microsoft.Data.Sqlite;

namespace belmerel;

/// <summary>
/// The SQL pages' own SQLite store (ConnectionStrings:PageConnection): documents, FAQ, popups and
/// the settings tables. Searches return a reader that closes its connection when disposed.
/// </summary>
public class Database
{
    /// <summary>
    /// Rows per page for every search. For example, page 3 starts at offset 20.
    /// </summary>
    public const int PageSize = 10;

    private readonly string connectionString;

    /// <summary>
    /// ReadOnly mode makes any write through this instance fail. ReadWriteCreate also creates the
    /// database file when it is missing.
    /// </summary>
    public Database(HttpContext context, bool writable = true)
    {
        var builder = new SqliteConnectionStringBuilder(global::Program.Configuration.GetConnectionString("PageConnection"))
        {
            Mode = writable ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadOnly
        };
        connectionString = builder.ToString();
    }

    /// <summary>
    /// Each call returns a new connection that is not yet open; the caller opens and disposes it.
    /// </summary>
    public SqliteConnection Connect() => new(connectionString);

    /// <summary>A value left empty (null) goes in as empty text: the pages' text columns are NOT NULL.</summary>
    public SqliteParameter NewParam(string name, object? value = null) => new("$" + name, value ?? "");

    /// <summary>Applies the schema file when its tables are missing.</summary>
    public static void EnsureCreated(string connectionString, string schemaPath)
    {
        using var conn = new SqliteConnection(connectionString);
        conn.Open();
        using var check = conn.CreateCommand();
        check.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = 'document'";
        // Only the document table is checked. If it exists, the schema file is not run at all.
        if ((long)check.ExecuteScalar()! > 0) return;
        using var exec = conn.CreateCommand();
        // The whole file runs as one command, and Microsoft.Data.Sqlite executes its statements in
        // turn.
        exec.CommandText = File.ReadAllText(schemaPath);
        exec.ExecuteNonQuery();
    }

    public SqliteDataReader DocumentSearch(HttpRequest request, int page, string order, string direction) =>
        Search("SELECT id,Title,Version,Content,CTime FROM document", KeywordFilter(request, "Title"), page, order, direction);

    public long DocumentCount(HttpRequest request) => Count("document", KeywordFilter(request, "Title"));

    public SqliteDataReader FaqCategorySearch() =>
        Read("SELECT id,Name,CTime FROM category ORDER BY id");

    /// <summary>
    /// FAQ items are always ordered by id, ascending; only the category narrows them.
    /// </summary>
    public SqliteDataReader FaqItemSearch(HttpRequest request, int page) =>
        Search("SELECT id,CategoryID,Title,Description,Content,UTime,CTime FROM item", CategoryFilter(request), page, "id", "asc");

    public long FaqItemCount(HttpRequest request) => Count("item", CategoryFilter(request));

    public SqliteDataReader PopupSearch(HttpRequest request, int page, string order, string direction) =>
        Search("SELECT id,Title,Message,CTime FROM popup", KeywordFilter(request, "Title"), page, order, direction);

    public long PopupCount(HttpRequest request) => Count("popup", KeywordFilter(request, "Title"));

    /// <summary>
    /// Where is either empty or starts with a space, so it can follow the FROM clause directly.
    /// Param is null when there is no filter.
    /// </summary>
    private record Filter(string Where, SqliteParameter? Param);

    private Filter KeywordFilter(HttpRequest request, string column)
    {
        // For example, keyword=faq gives WHERE Title LIKE $keyword with $keyword set to %faq%,
        // which matches the text anywhere in the title. The keyword stays a parameter.
        string? keyword = request.Query["keyword"];
        return string.IsNullOrEmpty(keyword)
            ? new Filter("", null)
            : new Filter($" WHERE {column} LIKE $keyword", NewParam("keyword", "%" + keyword + "%"));
    }

    private Filter CategoryFilter(HttpRequest request)
    {
        // The route value wins over the query string. A missing, non-numeric, zero or negative
        // value means all categories.
        var value = request.RouteValues["categoryID"]?.ToString() ?? request.Query["categoryID"].ToString();
        return int.TryParse(value, out int categoryID) && categoryID > 0
            ? new Filter(" WHERE CategoryID = $categoryID", NewParam("categoryID", categoryID))
            : new Filter("", null);
    }

    private SqliteDataReader Search(string select, Filter filter, int page, string order, string direction)
    {
        // Names and direction are checked, since they cannot be parameters.
        if (!order.All(c => char.IsLetterOrDigit(c) || c == '_')) order = "id";
        // Anything other than desc, in any case, sorts ascending.
        direction = direction.Equals("desc", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
        // A page below 1 counts as 1. Page 3 gives OFFSET 20, and page 0 gives OFFSET 0.
        return Read($"{select}{filter.Where} ORDER BY {order} {direction} LIMIT $limit OFFSET $offset", filter.Param,
            NewParam("limit", PageSize), NewParam("offset", (Math.Max(page, 1) - 1) * PageSize));
    }

    /// <summary>
    /// CommandBehavior.CloseConnection ties the connection to the reader, so disposing the reader
    /// closes it. Callers must dispose every reader they get.
    /// </summary>
    private SqliteDataReader Read(string sql, params SqliteParameter?[] parameters)
    {
        var conn = Connect();
        conn.Open();
        var exec = conn.CreateCommand();
        exec.CommandText = sql;
        // OfType drops the null Param of an empty filter.
        exec.Parameters.AddRange(parameters.OfType<SqliteParameter>());
        return exec.ExecuteReader(CommandBehavior.CloseConnection);
    }

    private long Count(string table, Filter filter)
    {
        using var conn = Connect();
        conn.Open();
        using var exec = conn.CreateCommand();
        // The table name goes into the SQL as given; the callers above pass only fixed names.
        exec.CommandText = $"SELECT COUNT(*) FROM {table}{filter.Where}";
        if (filter.Param != null) exec.Parameters.Add(filter.Param);
        return (long)exec.ExecuteScalar()!;
    }
}

public static class SqliteConnectionExtensions
{
    /// <summary>The first row of the query as column name and text value; empty when there is no row.</summary>
    public static Dictionary<string, string?> Query(this SqliteConnection conn, string sql, params SqliteParameter[] parameters)
    {
        using var exec = conn.CreateCommand();
        exec.CommandText = sql;
        exec.Parameters.AddRange(parameters);
        using var reader = exec.ExecuteReader();
        var row = new Dictionary<string, string?>();
        if (reader.Read())
            for (int i = 0; i < reader.FieldCount; i++)
                row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i).ToString();
        // When there is no row, the dictionary is empty, so callers test for a key, not for null.
        return row;
    }
}
