/*
 * Stores content through the signed-in admin pages, then checks that anonymous API calls return
 * it. The admin pages post forms; the ids of the new rows are read straight from the SQLite store
 * with MAX(id). Every API call must return HTTP 200, so a failed lookup shows up only as 400 in
 * the envelope's head.code. Banner data is read through the data context instead, because the
 * banner position is looked up by its code.
 */
using System.Net;
using System.Text.Json;
using Microsoft.Data.Sqlite;

namespace belmerel.Tests;

/// <summary>The API serves what the admin pages store.</summary>
[Collection("app")]
public class ApiSiteDataTests(AppFixture app)
{
    /// <summary>
    /// Sends the name and value pairs as a URL-encoded form, in the order they are given.
    /// </summary>
    private static Task<HttpResponseMessage> Post(HttpClient client, string url, params (string, string)[] fields) =>
        client.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))));

    /// <summary>
    /// Asserts HTTP 200 before parsing, so a lookup failure must be read from head.code rather than
    /// from the status.
    /// </summary>
    private async Task<JsonElement> Api(string url)
    {
        var response = await app.Anonymous().GetAsync(url);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    private static int Code(JsonElement result) => result.GetProperty("head").GetProperty("code").GetInt32();

    /// <summary>The id of the newest row of a table of the SQL pages' store.</summary>
    private long NewestId(string table)
    {
        // Opens page.db in the fixture's folder, the store the admin pages write to.
        using var conn = new SqliteConnection($"Data Source={Path.Combine(app.Folder, "page.db")}");
        conn.Open();
        using var exec = conn.CreateCommand();
        // The table name is put straight into the SQL text, and only literal names from these
        // tests are passed in.
        exec.CommandText = $"SELECT MAX(id) FROM {table}";
        // MAX(id) over an empty table gives a database null, and the cast then throws.
        return (long)exec.ExecuteScalar()!;
    }

    [Fact]
    public async Task DocumentIsServedByItsIdAndAnUnknownCodeFails()
    {
        var client = await app.SignedInAsync();
        await Post(client, "/Page/Document/Create", ("Subject", "Terms"), ("Version", "2.0"), ("Content", "<p>terms</p>"));

        var document = await Api($"/api/system/docs/{NewestId("document")}");

        Assert.Equal(("Terms", "2.0"), (document.GetProperty("body").GetProperty("Title").GetString(),
            document.GetProperty("body").GetProperty("Version").GetString()));
        // An unknown numeric id and a non-numeric id both come back as 400 in the envelope.
        Assert.Equal(400, Code(await Api("/api/system/docs/999999")));
        Assert.Equal(400, Code(await Api("/api/system/docs/terms")));
    }

    [Fact]
    public async Task FaqCategoriesAndItemsAreServedAndSearched()
    {
        var client = await app.SignedInAsync();
        string name = "Cat" + Guid.NewGuid().ToString("N")[..6];
        // The indexed field name binds as the first entry of a list of categories.
        await Post(client, "/Page/Faq", ("request[0].Subject", name));
        long category = NewestId("category");
        await Post(client, "/Page/Faq/Item/Create", ("CategoryID", $"{category}"), ("Question", "How to pay"), ("Description", "d"), ("Answer", "By card"));
        await Post(client, "/Page/Faq/Item/Create", ("CategoryID", $"{category}"), ("Question", "How to leave"), ("Description", "d"), ("Answer", "Withdraw"));

        var categories = (await Api("/api/system/faq/categories")).GetProperty("body").EnumerateArray();
        var all = (await Api($"/api/system/faq/{category}")).GetProperty("body");
        // "card" appears only in the first item's answer, so the search must return that single
        // item, with its question served as Title.
        var searched = (await Api($"/api/system/faq/{category}?search=card")).GetProperty("body");

        Assert.Contains(categories, c => c.GetProperty("Name").GetString() == name && c.GetProperty("id").GetInt64() == category);
        Assert.Equal(2, all.GetArrayLength());
        Assert.Equal("How to pay", searched.EnumerateArray().Single().GetProperty("Title").GetString());
        Assert.Equal(400, Code(await Api("/api/system/faq/999999")));
    }

    [Fact]
    public async Task PopupsAreServed()
    {
        var client = await app.SignedInAsync();
        string title = "Notice" + Guid.NewGuid().ToString("N")[..6];
        await Post(client, "/Page/Popup/Create", ("Subject", title), ("Content", "<p>closed on monday</p>"));

        var popups = (await Api("/api/system/popup")).GetProperty("body").EnumerateArray();

        // The popup's Subject is served as Title and its Content as Message, unchanged.
        Assert.Contains(popups, p => p.GetProperty("Title").GetString() == title && p.GetProperty("Message").GetString() == "<p>closed on monday</p>");
    }

    [Fact]
    public async Task BannerServesThePositionsActiveItemsWithinTheirDatesInOrder()
    {
        var client = await app.SignedInAsync();
        await Post(client, "/Page/Banner", ("request.index", "0"), ("request[0].Code", "main"), ("request[0].Subject", "Main"),
            ("request[0].IsActive", "true"));
        // The position id comes from the data context because the form does not return it.
        int position = belmerel.Data.ContextFactory.Create.BannerPosition.Single(p => p.Code == "main").ID;
        async Task Item(string subject, int order, bool active, string? endAt = null)
        {
            // Banner items are posted as multipart form data; EndAt is added only when a test
            // gives one.
            var form = new MultipartFormDataContent
            {
                { new StringContent($"{position}"), "PositionID" }, { new StringContent(subject), "Subject" },
                { new StringContent($"{order}"), "Order" }, { new StringContent(active ? "true" : "false"), "IsActive" },
            };
            if (endAt != null) form.Add(new StringContent(endAt), "EndAt");
            Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("/Page/Banner/Item/Create", form)).StatusCode);
        }
        // "second" is created before "first", so the expected order must come from Order and not
        // from when the items were created.
        await Item("second", 2, true);
        await Item("first", 1, true);
        await Item("hidden", 0, false);
        // An end date one day in the past means the item should be left out even though it is
        // active.
        await Item("ended", 0, true, DateTime.Now.AddDays(-1).ToString("yyyy-MM-ddTHH:mm"));

        var banner = (await Api("/api/system/banner/main")).GetProperty("body");

        // Only the two active items still within their dates are served, sorted by Order; "hidden"
        // and "ended" are left out despite Order 0.
        Assert.Equal(["first", "second"], banner.GetProperty("items").EnumerateArray().Select(i => i.GetProperty("subject").GetString()));
        // An unknown position code comes back as 400 in the envelope.
        Assert.Equal(400, Code(await Api("/api/system/banner/nowhere")));
    }
}
