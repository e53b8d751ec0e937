/*
 * Drives the Page admin area over HTTP: banner positions and items, documents, FAQ categories and
 * items, popups, and the route table itself. Each test signs in a fresh client and posts
 * url-encoded forms, or multipart forms when a banner carries an image. It then checks status
 * codes, redirect targets, rendered HTML, or rows read through new contexts. Broadcasts subscribes
 * to a Redis channel around a piece of work to count the banner messages the program publishes, so
 * Redis must be listening locally. IDs are scraped from table cells with IdOf.
 */
using static System.Net.HttpStatusCode;
using System.Text.RegularExpressions;
using belmerel.Data;
using belmerel.Models.Page.Banner;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;
using StackExchange.Redis;

namespace belmerel.Tests;

/// <summary>
/// Tests in one xUnit collection run one after another. The position tests depend on this, because
/// they replace or empty every stored position.
/// </summary>
[Collection("app")]
public class PageAdminTests(AppFixture app)
{
    /// <summary>
    /// Keeps the pairs in order and allows a name to repeat, as "ids" does for batch deletes. No
    /// anti-forgery token is added.
    /// </summary>
    private static Task<HttpResponseMessage> Post(HttpClient client, string url, params (string, string)[] fields) =>
        client.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))));

    /// <summary>
    /// Returns the Location header as sent, such as "/Page/Document". It is only readable because
    /// the fixture's clients don't follow redirects.
    /// </summary>
    private static async Task<string> Location(Task<HttpResponseMessage> response) => (await response).Headers.Location!.OriginalString;

    /// <summary>Posts the banner item form, with a PNG as Image when asked.</summary>
    private static Task<HttpResponseMessage> Banner(HttpClient client, string action, bool image, int position, params (string, string)[] fields)
    {
        // PositionID is always sent first, and action is "Create" or "Update".
        var form = new MultipartFormDataContent { { new StringContent($"{position}"), "PositionID" } };
        foreach (var (name, value) in fields) form.Add(new StringContent(value), name);
        if (image)
        {
            // A blank 300 by 100 bitmap is encoded as PNG bytes and sent as Image with the file
            // name a.png.
            using var bitmap = new SKBitmap(300, 100);
            form.Add(new ByteArrayContent(SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray()), "Image", "a.png");
        }
        return client.PostAsync("/Page/Banner/Item/" + action, form);
    }

    /// <summary>
    /// Each test gets its own position, added straight to the database with a random code, so its
    /// items can be listed apart from other tests'.
    /// </summary>
    private static int Position()
    {
        using var db = ContextFactory.Create;
        var position = db.BannerPosition.Add(new() { Code = "p" + Guid.NewGuid().ToString("N"), Subject = "s" }).Entity;
        db.SaveChanges();
        return position.ID;
    }

    /// <summary>
    /// A new context on every call means the result reflects the database now, not an earlier read.
    /// It returns null when no item has the subject and throws if several do.
    /// </summary>
    private static BannerItem? Item(string subject) => ContextFactory.Create.BannerItem.SingleOrDefault(i => i.Subject == subject);

    /// <summary>The banner messages published on Redis while the work runs.</summary>
    private static async Task<int> Broadcasts(Func<Task> work)
    {
        using var redis = await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379");
        int count = 0;
        // Counts every message on the channel, whatever sent it. Interlocked is used because the
        // handler runs on Redis's threads, not the test's.
        await redis.GetSubscriber().SubscribeAsync(RedisChannel.Literal("belmerel:broadcast"), (_, _) => Interlocked.Increment(ref count));
        await work();
        // Delivery is asynchronous, so messages published during the work are given 300 ms to
        // arrive before counting. Any later message is missed.
        await Task.Delay(300);
        return count;
    }

    [Fact]
    public async Task PositionsPostedAsTheWholeListReplaceTheStoredOnes()
    {
        var client = await app.SignedInAsync();
        // The request.index entries tell model binding which indexes of the request list are
        // present.
        await Post(client, "/Page/Banner", ("request.index", "0"), ("request[0].Code", "one"), ("request[0].Subject", "One"),
            ("request.index", "1"), ("request[1].Code", "two"), ("request[1].Subject", "Two"));
        Assert.Contains("value=\"two\"", await client.GetStringAsync("/Page/Banner"));
        var first = ContextFactory.Create.BannerPosition.Single(p => p.Code == "one").ID;

        // Only one entry is posted, carrying the first position's ID with a new code and IsActive
        // false. Afterwards that renamed, inactive row must be the only one, so positions left out
        // of the posted list are deleted.
        await Post(client, "/Page/Banner", ("request.index", "0"), ("request[0].ID", $"{first}"), ("request[0].Code", "renamed"),
            ("request[0].Subject", "Renamed"), ("request[0].IsActive", "false"));

        var stored = ContextFactory.Create.BannerPosition.ToList();
        Assert.Equal(("renamed", false), (stored.Single().Code, stored.Single().IsActive));
    }

    [Fact]
    public async Task SavingWithEveryKeepUntickedRemovesEveryPosition()
    {
        var client = await app.SignedInAsync();
        Position();
        Position();

        // Every non-checkbox input is posted as a browser would send it with all boxes unticked.
        // No position is kept, so the table must end empty.
        Assert.Equal(OK, (await AppFixture.PostUntickedAsync(client, "/Page/Banner")).StatusCode);
        Assert.Empty(ContextFactory.Create.BannerPosition);
    }

    [Fact]
    public async Task ItemsAreListedTenAPageForTheirPosition()
    {
        var client = await app.SignedInAsync();
        var position = Position();
        // Eleven items get Order 1 to 11. The extra item in another position must not count toward
        // the total.
        for (var i = 1; i <= 11; i++)
            await Banner(client, "Create", false, position, ("Subject", $"listed{position}-{i}"), ("Order", $"{i}"));
        await Banner(client, "Create", false, Position(), ("Subject", "other"));

        var page2 = await client.GetStringAsync($"/Page/Banner/Item/{position}?page=2");
        Assert.Contains($"listed{position}-11", page2);
        // The "<" makes this match only item 1's cell, not items 10 or 11. With ten items per page
        // in Order, page 2 holds item 11 alone.
        Assert.DoesNotContain($"listed{position}-1<", page2);
        Assert.Contains("Page 2 of 2 (11 items)", page2);
    }

    [Fact]
    public async Task CreatedItemKeepsItsWebpAndPublishesTheBannerMessage()
    {
        var client = await app.SignedInAsync();
        var position = Position();
        HttpResponseMessage created = null!, bare = null!, named = null!, invalid = null!;

        // Four creates run, but only three valid ones should publish. Width 0 is refused with 400
        // naming Width, and no item is stored.
        Assert.Equal(3, await Broadcasts(async () =>
        {
            created = await Banner(client, "Create", true, position, ("Subject", "with image"));
            bare = await Banner(client, "Create", false, position, ("Subject", "without image"));
            named = await Banner(client, "Create", false, position, ("Subject", "named image"), ("Image", "/img/top.png"));
            invalid = await Banner(client, "Create", true, position, ("Subject", "bad"), ("Width", "0"));
        }));

        Assert.Equal((OK, OK, OK), (created.StatusCode, bare.StatusCode, named.StatusCode));
        // A posted Image string is kept as given. An uploaded PNG is stored as a .webp file under
        // /upload/BannerItem/ and served as image/webp. No image leaves Image null.
        Assert.Equal("/img/top.png", Item("named image")!.Image);
        Assert.Matches(@"^/upload/BannerItem/\w+\.webp$", Item("with image")!.Image);
        Assert.Equal("image/webp", (await client.GetAsync(Item("with image")!.Image)).Content.Headers.ContentType!.MediaType);
        Assert.Null(Item("without image")!.Image);
        Assert.Equal(BadRequest, invalid.StatusCode);
        Assert.Contains("\"Width\"", await invalid.Content.ReadAsStringAsync());
        Assert.Null(Item("bad"));
    }

    [Fact]
    public async Task AFileThatIsNoImageIsRefusedAndChangesNothing()
    {
        var client = await app.SignedInAsync();
        var position = Position();
        await Banner(client, "Create", true, position, ("Subject", "kept image"));
        var item = Item("kept image")!;
        MultipartFormDataContent Form(params (string, string)[] fields)
        {
            // The upload is three bytes named a.txt, which is no image, placed first with the
            // position.
            var form = new MultipartFormDataContent { { new ByteArrayContent([1, 2, 3]), "Image", "a.txt" }, { new StringContent($"{position}"), "PositionID" } };
            foreach (var (name, value) in fields) form.Add(new StringContent(value), name);
            return form;
        }

        var created = await client.PostAsync("/Page/Banner/Item/Create", Form(("Subject", "no image")));
        var updated = await client.PostAsync("/Page/Banner/Item/Update", Form(("ID", $"{item.ID}"), ("Subject", "kept image")));

        // Both create and update refuse it. No item is made, and the existing item keeps its image
        // path.
        Assert.Equal((BadRequest, BadRequest), (created.StatusCode, updated.StatusCode));
        Assert.Null(Item("no image"));
        Assert.Equal(item.Image, Item("kept image")!.Image);
    }

    [Fact]
    public async Task UpdateReplacesOrRemovesTheImageAndPublishes()
    {
        var client = await app.SignedInAsync();
        var position = Position();
        await Banner(client, "Create", true, position, ("Subject", "edit me"));
        await Banner(client, "Create", true, position, ("Subject", "neighbour"));
        var item = Item("edit me")!;
        Assert.Contains("value=\"edit me\"", await client.GetStringAsync($"/Page/Banner/Item/{item.ID}/Edit"));
        BannerItem replaced = null!;

        // Each of the two updates publishes once. The first swaps the image and sets Order 4; the
        // second clears Image through IsImageRemove.
        Assert.Equal(2, await Broadcasts(async () =>
        {
            await Banner(client, "Update", true, position, ("ID", $"{item.ID}"), ("Subject", "edited"), ("Order", "4"));
            // Read between the updates to capture the path the first update stored.
            replaced = Item("edited")!;
            await Banner(client, "Update", false, position, ("ID", $"{item.ID}"), ("Subject", "edited"), ("IsImageRemove", "true"));
        }));
        Assert.NotEqual(item.Image, replaced.Image);
        // The update must keep CreatedAt from the original item.
        Assert.Equal((4, item.CreatedAt), (replaced.Order, replaced.CreatedAt));
        Assert.Null(Item("edited")!.Image);
        // After removal, the file the first update stored gives 404, while the neighbour's image
        // is still served.
        Assert.Equal(NotFound, (await client.GetAsync(replaced.Image)).StatusCode);
        Assert.Equal(OK, (await client.GetAsync(Item("neighbour")!.Image)).StatusCode);
        // Editing ID 0 redirects to the section's error page instead of rendering.
        Assert.Equal("/Page/Banner/Item/Error", await Location(client.GetAsync("/Page/Banner/Item/0/Edit")));
    }

    [Fact]
    public async Task ItemsAreDeletedOneOrManyAndTheBatchPublishes()
    {
        var client = await app.SignedInAsync();
        var position = Position();
        foreach (var name in new[] { "del1", "del2", "del3" })
            await Banner(client, "Create", false, position, ("Subject", name));

        // One single delete and one batch delete of two items give one message in total. Going by
        // the test's name, the batch publishes and the single delete does not.
        Assert.Equal(1, await Broadcasts(async () =>
        {
            await AppFixture.DeleteAsync(client, $"/Page/Banner/Item/{Item("del1")!.ID}/Delete");
            await Post(client, "/Page/Banner/Item/Delete", ("ids", $"{Item("del2")!.ID}"), ("ids", $"{Item("del3")!.ID}"));
        }));
        Assert.Equal((null, null, null), (Item("del1"), Item("del2"), Item("del3")));
    }

    /// <summary>
    /// Takes the number in the cell just before the cell holding text, so "&lt;td&gt;42&lt;/td&gt;
    /// &lt;td&gt;Terms&lt;/td&gt;" gives 42. text goes into the pattern unescaped, so callers can
    /// pass regex to span cells. int.Parse throws when nothing matches.
    /// </summary>
    private static int IdOf(string page, string text) =>
        int.Parse(Regex.Match(page, $@"<td>(\d+)</td>\s*<td>{text}</td>").Groups[1].Value);

    [Fact]
    public async Task DocumentsAreWrittenEditedAndDeleted()
    {
        var client = await app.SignedInAsync();
        await Post(client, "/Page/Document/Create", ("Subject", "Terms"), ("Version", "1.0"), ("Content", "terms text"));
        // A document with empty Version and Content is still saved and redirects to the list.
        Assert.Equal("/Page/Document", await Location(Post(client, "/Page/Document/Create", ("Subject", "Blank"), ("Version", ""), ("Content", ""))));
        var id = IdOf(await client.GetStringAsync("/Page/Document?keyword=Terms"), "Terms");
        Assert.Contains("terms text</textarea>", await client.GetStringAsync($"/Page/Document/{id}/Edit"));

        await Post(client, "/Page/Document/Update", ("ID", $"{id}"), ("Subject", "Terms2"), ("Version", "2.0"), ("Content", "new"));
        // The same ID shows the new subject, so the update changed the row instead of adding one.
        Assert.Equal(id, IdOf(await client.GetStringAsync("/Page/Document?keyword=Terms"), "Terms2"));

        Assert.Equal(MethodNotAllowed, (await client.GetAsync($"/Page/Document/{id}/Delete")).StatusCode);
        // A plain POST with no anti-forgery token gets 400 and leaves the document. DeleteAsync,
        // which adds a token, removes it.
        Assert.Equal(BadRequest, (await Post(client, $"/Page/Document/{id}/Delete")).StatusCode);
        Assert.Contains("Terms2", await client.GetStringAsync("/Page/Document?keyword=Terms"));
        await AppFixture.DeleteAsync(client, $"/Page/Document/{id}/Delete");
        Assert.DoesNotContain("Terms2", await client.GetStringAsync("/Page/Document?keyword=Terms"));
        Assert.Equal("/Page/Document/Error", await Location(client.GetAsync($"/Page/Document/{id}/Edit")));
    }

    [Fact]
    public async Task DocumentsArePaged()
    {
        var client = await app.SignedInAsync();
        for (var i = 1; i <= 11; i++)
            await Post(client, "/Page/Document/Create", ("Subject", $"doc{i}"), ("Version", "1"), ("Content", ""));
        // Other tests also add documents, so the last page number is read from "Page 1 of N"
        // before looking there for doc11.
        var total = int.Parse(Regex.Match(await client.GetStringAsync("/Page/Document"), @"Page 1 of (\d+)").Groups[1].Value);

        Assert.Contains("<td>doc11</td>", await client.GetStringAsync($"/Page/Document?page={total}"));
    }

    [Fact]
    public async Task FaqCategoriesPostedAddTheNamedOnes()
    {
        var client = await app.SignedInAsync();
        var name = "cat" + Guid.NewGuid().ToString("N")[..8];
        // The middle row has an empty subject. The two named categories then get consecutive IDs,
        // which shows the blank row was skipped rather than stored between them.
        await Post(client, "/Page/Faq", ("request[0].Subject", name + "a"), ("request[1].Subject", ""), ("request[2].Subject", name + "b"));

        var page = await client.GetStringAsync("/Page/Faq");
        Assert.Equal(IdOf(page, name + "a") + 1, IdOf(page, name + "b"));
    }

    [Fact]
    public async Task FaqItemsArePagedByCategoryAndEdited()
    {
        var client = await app.SignedInAsync();
        var name = "cat" + Guid.NewGuid().ToString("N")[..8];
        await Post(client, "/Page/Faq", ("request[0].Subject", name));
        var category = IdOf(await client.GetStringAsync("/Page/Faq"), name);
        for (var i = 1; i <= 11; i++)
            await Post(client, "/Page/Faq/Item/Create", ("CategoryID", $"{category}"), ("Question", $"{name}q{i}"), ("Description", ""), ("Answer", "a"));

        var page2 = await client.GetStringAsync($"/Page/Faq/Item/{category}?page=2");
        Assert.Contains($"{name}q11", page2);
        Assert.Contains("Page 2 of 2", page2);
        // The text spans the category cell and the question cell. Its closing </td> keeps q10 and
        // q11 from matching q1.
        var first = IdOf(await client.GetStringAsync($"/Page/Faq/Item/{category}"), $"{name}</td>\\s*<td>{name}q1");
        Assert.Equal("/Page/Faq/Item", await Location(Post(client, "/Page/Faq/Item/Update", ("ID", $"{first}"), ("CategoryID", $"{category}"), ("Question", "changed"))));
        Assert.Contains("value=\"changed\"", await client.GetStringAsync($"/Page/Faq/Item/{first}/Edit"));

        Assert.Equal(MethodNotAllowed, (await client.GetAsync($"/Page/Faq/Item/{first}/Delete")).StatusCode);
        await AppFixture.DeleteAsync(client, $"/Page/Faq/Item/{first}/Delete");
        // The questions were created in sequence, so first + 1 and first + 2 are q2 and q3. Eight
        // remain, which fit on one page.
        await Post(client, "/Page/Faq/Item/Delete", ("ids", $"{first + 1}"), ("ids", $"{first + 2}"));
        Assert.Contains("Page 1 of 1", await client.GetStringAsync($"/Page/Faq/Item/{category}"));
        Assert.Equal("/Page/Faq/Item/Error", await Location(client.GetAsync($"/Page/Faq/Item/{first}/Edit")));
    }

    [Fact]
    public async Task PopupsArePagedEditedAndDeleted()
    {
        var client = await app.SignedInAsync();
        for (var i = 1; i <= 12; i++)
            await Post(client, "/Page/Popup/Create", ("Subject", $"popup{i}"), ("Content", ""));
        // The page count is read first so that popup12, created last, is looked up on the last
        // page.
        var total = int.Parse(Regex.Match(await client.GetStringAsync("/Page/Popup"), @"Page 1 of (\d+)").Groups[1].Value);
        var id = IdOf(await client.GetStringAsync($"/Page/Popup?page={total}"), "popup12");
        // The keyword is expected to appear in the page as a full attribute value, kept for the
        // page's links or form.
        Assert.Contains("keyword=popup1\"", await client.GetStringAsync("/Page/Popup?keyword=popup1"));

        await Post(client, "/Page/Popup/Update", ("ID", $"{id}"), ("Subject", "popup12b"), ("Content", "hello"));
        Assert.Contains("hello</textarea>", await client.GetStringAsync($"/Page/Popup/{id}/Edit"));
        Assert.Equal(MethodNotAllowed, (await client.GetAsync($"/Page/Popup/{id}/Delete")).StatusCode);
        await AppFixture.DeleteAsync(client, $"/Page/Popup/{id}/Delete");
        // id - 1 and id - 2 are popup11 and popup10, created just before popup12.
        await Post(client, "/Page/Popup/Delete", ("ids", $"{id - 1}"), ("ids", $"{id - 2}"));

        // All pages are fetched at once and joined. popup1[0-2] matches popup10, popup11, popup12
        // and popup12b but not popup1, so only the deleted popups are looked for.
        var all = string.Concat(await Task.WhenAll(Enumerable.Range(1, total).Select(p => client.GetStringAsync($"/Page/Popup?page={p}"))));
        Assert.DoesNotMatch("popup1[0-2]", all);
        Assert.Equal("/Page/Popup/Error", await Location(client.GetAsync($"/Page/Popup/{id}/Edit")));
    }

    /// <summary>
    /// First, every section's Error page must render. Then each endpoint whose pattern starts with
    /// Page is paired with each of its HTTP methods, or with "*" when it has no method metadata.
    /// </summary>
    [Fact]
    public async Task EveryErrorIsReachableAndNoTwoActionsShareUrlAndVerb()
    {
        var client = await app.SignedInAsync();
        foreach (var url in new[] { "Banner", "Banner/Item", "Document", "Faq", "Faq/Item", "Popup" })
            Assert.Contains("<h1>Error</h1>", await client.GetStringAsync($"/Page/{url}/Error"));

        var routes = app.Services.GetRequiredService<EndpointDataSource>().Endpoints.OfType<RouteEndpoint>()
            .Where(e => e.RoutePattern.RawText!.StartsWith("Page"))
            .SelectMany(e => e.Metadata.GetMetadata<HttpMethodMetadata>()?.HttpMethods ?? ["*"],
                (e, verb) => (e.RoutePattern.RawText, verb)).ToList();
        // A repeated pattern and verb pair would mean two actions answer the same request.
        Assert.Equal(routes.Count, routes.Distinct().Count());
        // A route open to every method clashes with any other endpoint on its pattern, so "*" must
        // be the only entry for that pattern.
        Assert.DoesNotContain(routes, r => r.verb == "*" && routes.Count(o => o.RawText == r.RawText) > 1);
    }
}
