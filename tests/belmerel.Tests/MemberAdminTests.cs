/*
 * Drives the member admin pages and their logs over HTTP. Each test signs in a fresh admin client
 * from the shared fixture, then checks the result in the returned HTML or by reading rows through
 * a new context from ContextFactory.Create. The helpers post multipart forms with small generated
 * PNGs and create members with unique names so tests sharing one database don't collide. They also
 * map stored web paths to files under wwwroot to check that uploads are written and removed. Some
 * tests register or log in through the JSON api so that login and email logs exist for the admin
 * pages to list and delete.
 */
using System.Net;
using System.Net.Http.Json;
using belmerel.Data;
using belmerel.Models.Log;
using Microsoft.EntityFrameworkCore;
using SkiaSharp;

namespace belmerel.Tests;

/// <summary>
/// The collection shares one AppFixture, so every test here runs against the same program and
/// database. Rows left by other tests stay visible, which is why names are unique and lists are
/// filtered by them.
/// </summary>
[Collection("app")]
public class MemberAdminTests(AppFixture app)
{
    /// <summary>
    /// Appends the first 10 hex digits of a new GUID, so "m" becomes an 11-character name that
    /// differs on every call.
    /// </summary>
    private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..10];

    /// <summary>
    /// Makes an 80 by 80 solid red bitmap and encodes it as PNG, giving bytes the server can decode
    /// as a real image.
    /// </summary>
    private static byte[] Png()
    {
        using var bitmap = new SKBitmap(80, 80);
        bitmap.Erase(SKColors.Red);
        return SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray();
    }

    /// <summary>
    /// Sends fields and files as multipart/form-data, the encoding the create and update actions
    /// read uploads from. Each file goes under its field name with ".png" appended as the file
    /// name, so ("photo", bytes) is sent as field photo with file photo.png. No anti-forgery token
    /// is added.
    /// </summary>
    private static Task<HttpResponseMessage> PostAsync(HttpClient client, string url, Dictionary<string, string> fields, params (string Name, byte[] Data)[] files)
    {
        var form = new MultipartFormDataContent();
        foreach (var (key, value) in fields) form.Add(new StringContent(value), key);
        foreach (var (name, data) in files) form.Add(new ByteArrayContent(data), name, name + ".png");
        return client.PostAsync(url, form);
    }

    /// <summary>
    /// Repeats the key "ids" once per id, so [5, 9] encodes as ids=5&amp;ids=9, which model binding
    /// reads as a list for the batch delete actions.
    /// </summary>
    private static FormUrlEncodedContent Ids(params IEnumerable<int> ids) => new(ids.Select(id => KeyValuePair.Create("ids", id.ToString())));

    /// <summary>
    /// Strips leading slashes so Path.Combine doesn't treat "/upload/x.png" as rooted and instead
    /// places it under wwwroot. A null path throws here.
    /// </summary>
    private static string Disk(string? webPath) => Path.Combine(Program.ContentRoot, "wwwroot", webPath!.TrimStart('/'));

    /// <summary>
    /// Fills Email and Name from one unique name and lets extra add fields or override these. It
    /// asserts 200, then reads the row back by name to get the database ID and stored image paths.
    /// SingleAsync throws if no row, or more than one, has that name.
    /// </summary>
    private static async Task<Models.Account.Member> CreateMemberAsync(HttpClient client, Dictionary<string, string>? extra = null, params (string, byte[])[] files)
    {
        var name = Unique("m");
        var fields = new Dictionary<string, string> { ["Email"] = name + "@member.test", ["Name"] = name };
        foreach (var (key, value) in extra ?? []) fields[key] = value;
        Assert.Equal(HttpStatusCode.OK, (await PostAsync(client, "/Member/List/Create", fields, files)).StatusCode);
        using var context = ContextFactory.Create;
        return await context.Member.SingleAsync(m => m.Name == name);
    }

    /// <summary>
    /// Registers through the public JSON api; the response is not checked. The email is returned so
    /// callers can find the member and its logs.
    /// </summary>
    private static async Task<string> RegisterApiMemberAsync(HttpClient client)
    {
        var email = Unique("api") + "@member.test";
        await client.PostAsJsonAsync("/api/auth/register", new { email, nickname = Unique("n"), password = "Passw0rd!", agree = true });
        return email;
    }

    /// <summary>
    /// Only the first member is verified and female. search=2 with its name as keyword should find
    /// it alone. isEmailVerified=-1 should list only unverified members and 1 only verified ones.
    /// perPage=1000 stops other tests' members from pushing the expected row off the page. A date
    /// range in 2000 should leave out members made today.
    /// </summary>
    [Fact]
    public async Task ListFiltersByKeywordFlagsAndGender()
    {
        var client = await app.SignedInAsync();
        var verified = await CreateMemberAsync(client, new() { ["IsEmailVerified"] = "true", ["Gender"] = "Female" });
        var other = await CreateMemberAsync(client);

        var page = await client.GetStringAsync($"/Member/List?search=2&keyword={verified.Name}");
        Assert.Contains(verified.Email, page);
        Assert.DoesNotContain(other.Email, page);
        page = await client.GetStringAsync("/Member/List?isEmailVerified=-1&perPage=1000");
        Assert.Contains(other.Email, page);
        Assert.DoesNotContain(verified.Email, page);
        page = await client.GetStringAsync("/Member/List?gender=Female&isEmailVerified=1&perPage=1000");
        Assert.Contains(verified.Email, page);
        Assert.DoesNotContain(other.Email, await client.GetStringAsync("/Member/List?startAt=2000-01-01&endAt=2000-12-31"));
    }

    /// <summary>
    /// Both uploaded images must exist on disk. A second member reusing either the email or the
    /// name is refused with 400.
    /// </summary>
    [Fact]
    public async Task CreateStoresImagesAndRefusesDuplicates()
    {
        var client = await app.SignedInAsync();
        var member = await CreateMemberAsync(client, null, ("photo", Png()), ("icon", Png()));

        Assert.True(File.Exists(Disk(member.Photo)));
        Assert.True(File.Exists(Disk(member.Icon)));
        var sameEmail = await PostAsync(client, "/Member/List/Create", new() { ["Email"] = member.Email, ["Name"] = Unique("x") });
        Assert.Equal(HttpStatusCode.BadRequest, sameEmail.StatusCode);
        var sameName = await PostAsync(client, "/Member/List/Create", new() { ["Email"] = Unique("x") + "@member.test", ["Name"] = member.Name });
        Assert.Equal(HttpStatusCode.BadRequest, sameName.StatusCode);
    }

    /// <summary>
    /// One update sets Coin to 7, sends a new photo and asks to remove the icon. Afterwards a
    /// second member taking this member's email must fail with 400.
    /// </summary>
    [Fact]
    public async Task UpdateReplacesPhotoAndRemovesIcon()
    {
        var client = await app.SignedInAsync();
        var member = await CreateMemberAsync(client, null, ("photo", Png()), ("icon", Png()));
        var other = await CreateMemberAsync(client);

        Assert.Contains(member.Email, await client.GetStringAsync($"/Member/List/{member.ID}/Edit"));
        var response = await PostAsync(client, "/Member/List/Update", new()
        {
            ["ID"] = member.ID.ToString(), ["Email"] = member.Email, ["Name"] = member.Name, ["Coin"] = "7", ["IsIconRemove"] = "true",
        }, ("photo", Png()));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);

        using var context = ContextFactory.Create;
        var saved = await context.Member.SingleAsync(m => m.ID == member.ID);
        Assert.Equal(7, saved.Coin);
        Assert.Null(saved.Icon);
        // member still holds the paths from before the update, so these two lines check that the
        // old icon and photo files were deleted.
        Assert.False(File.Exists(Disk(member.Icon)));
        Assert.False(File.Exists(Disk(member.Photo)));
        Assert.True(File.Exists(Disk(saved.Photo)));
        var taken = await PostAsync(client, "/Member/List/Update", new() { ["ID"] = other.ID.ToString(), ["Email"] = member.Email, ["Name"] = other.Name });
        Assert.Equal(HttpStatusCode.BadRequest, taken.StatusCode);
    }

    /// <summary>
    /// The api member logs in once so that a LoginLog row names its email. Deleting the member
    /// removes it but keeps that row with MemberID cleared. A repeated delete of the same ID gives
    /// 404, and the batch form removes the other two members.
    /// </summary>
    [Fact]
    public async Task DeleteRemovesMembersAndKeepsTheirLoginLogs()
    {
        var client = await app.SignedInAsync();
        var email = await RegisterApiMemberAsync(client);
        await client.PostAsJsonAsync("/api/auth/login", new { email, password = "Passw0rd!" });
        var batch = new[] { await CreateMemberAsync(client), await CreateMemberAsync(client) };
        using var context = ContextFactory.Create;
        var member = await context.Member.SingleAsync(m => m.Email == email);

        Assert.Equal(HttpStatusCode.OK, (await AppFixture.DeleteAsync(client, $"/Member/List/{member.ID}/Delete")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await AppFixture.DeleteAsync(client, $"/Member/List/{member.ID}/Delete")).StatusCode);
        await client.PostAsync("/Member/List/Delete", Ids(batch.Select(m => m.ID)));

        // AnyAsync runs as a query against the database, so it sees the deletes even though this
        // context tracks the member loaded above.
        Assert.False(await context.Member.AnyAsync(m => m.ID == member.ID || m.ID == batch[0].ID || m.ID == batch[1].ID));
        Assert.Null((await context.LoginLog.SingleAsync(log => log.Account == email)).MemberID);
    }

    /// <summary>
    /// A member made on the admin page with a password and a verified email can log in through the
    /// api. After the admin changes its email and password, the old pair gives 400 and the new pair
    /// works. Once the member is deleted, registering that email again succeeds.
    /// </summary>
    [Fact]
    public async Task AMemberMadeChangedAndDeletedHereKeepsItsApiLoginInStep()
    {
        var client = await app.SignedInAsync();
        var member = await CreateMemberAsync(client, new() { ["Password"] = "Passw0rd!", ["IsEmailVerified"] = "true" });
        Task<HttpResponseMessage> Login(string email, string password) => client.PostAsJsonAsync("/api/auth/login", new { email, password });
        Assert.Equal(HttpStatusCode.OK, (await Login(member.Email, "Passw0rd!")).StatusCode);

        var email = Unique("new") + "@member.test";
        await PostAsync(client, "/Member/List/Update", new()
        {
            ["ID"] = member.ID.ToString(), ["Email"] = email, ["Name"] = member.Name, ["Password"] = "Chang3d!", ["IsEmailVerified"] = "true",
        });
        Assert.Equal(HttpStatusCode.BadRequest, (await Login(member.Email, "Passw0rd!")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await Login(email, "Chang3d!")).StatusCode);

        await AppFixture.DeleteAsync(client, $"/Member/List/{member.ID}/Delete");
        var again = await client.PostAsJsonAsync("/api/auth/register", new { email, nickname = Unique("n"), password = "Passw0rd!", agree = true });
        Assert.Equal(HttpStatusCode.OK, again.StatusCode);
    }

    /// <summary>
    /// Posting only IsReceiveEmail saves that box ticked and leaves IsReceiveSMS unticked on the
    /// approve page. MemberID 0 matches no member and gives 404.
    /// </summary>
    [Fact]
    public async Task ApproveSavesTheMembersSettings()
    {
        var client = await app.SignedInAsync();
        var member = await CreateMemberAsync(client);

        var response = await PostAsync(client, "/Member/List/Approve", new() { ["MemberID"] = member.ID.ToString(), ["IsReceiveEmail"] = "true" });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);

        var page = await client.GetStringAsync($"/Member/List/{member.ID}/Approve");
        Assert.Contains("name=\"IsReceiveEmail\" value=\"true\" checked", page);
        Assert.DoesNotContain("name=\"IsReceiveSMS\" value=\"true\" checked", page);
        var unknown = await PostAsync(client, "/Member/List/Approve", new() { ["MemberID"] = "0" });
        Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
    }

    /// <summary>
    /// A grade created with a PNG stores its icon under /upload/GradeIcon/, while three bytes that
    /// are no image get 400. Removing the image deletes the file and clears Icon. Deleting a grade
    /// still held by a member succeeds and leaves that member's GradeID null.
    /// </summary>
    [Fact]
    public async Task GradeIconIsStoredRemovedAndGradeDeleted()
    {
        var client = await app.SignedInAsync();
        var name = Unique("g");
        Assert.Equal(HttpStatusCode.OK, (await PostAsync(client, "/Member/Grade/Create", new() { ["Name"] = name }, ("Image", Png()))).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await PostAsync(client, "/Member/Grade/Create", new() { ["Name"] = Unique("g") }, ("Image", [1, 2, 3]))).StatusCode);
        using var context = ContextFactory.Create;
        var grade = await context.MemberGrade.SingleAsync(g => g.Name == name);
        Assert.StartsWith("/upload/GradeIcon/", grade.Icon);
        Assert.True(File.Exists(Disk(grade.Icon)));
        Assert.Contains(grade.Icon!, await client.GetStringAsync("/Member/Grade"));

        await PostAsync(client, "/Member/Grade/Update", new() { ["Id"] = grade.Id.ToString(), ["Name"] = name, ["IsImageRemove"] = "true" });
        Assert.False(File.Exists(Disk(grade.Icon)));
        // AsNoTracking is needed here. This context already tracks grade, and a tracked query
        // would hand back that same instance with its old Icon instead of the stored value.
        Assert.Null((await context.MemberGrade.AsNoTracking().SingleAsync(g => g.Id == grade.Id)).Icon);

        var member = await CreateMemberAsync(client, new() { ["GradeID"] = grade.Id.ToString() });
        Assert.Equal(HttpStatusCode.OK, (await AppFixture.DeleteAsync(client, $"/Member/Grade/{grade.Id}/Delete")).StatusCode);
        Assert.False(await context.MemberGrade.AnyAsync(g => g.Id == grade.Id));
        Assert.Null((await context.Member.AsNoTracking().SingleAsync(m => m.ID == member.ID)).GradeID);
    }

    /// <summary>
    /// Registering through the api leaves EmailLog rows for both addresses. search=1 with the first
    /// address as keyword lists only that one. The first row is deleted singly, and a repeat of
    /// that delete gives 404. The second row is deleted through the batch form.
    /// </summary>
    [Fact]
    public async Task EmailLogListsSentMailsAndDeletes()
    {
        var client = await app.SignedInAsync();
        var first = await RegisterApiMemberAsync(client);
        var second = await RegisterApiMemberAsync(client);

        var page = await client.GetStringAsync($"/Member/Log/Email?search=1&keyword={first}");
        Assert.Contains(first, page);
        Assert.DoesNotContain(second, page);
        using var context = ContextFactory.Create;
        var ids = await context.EmailLog.Where(log => log.ToAddress == first || log.ToAddress == second).Select(log => log.ID).ToListAsync();
        Assert.Equal(HttpStatusCode.OK, (await AppFixture.DeleteAsync(client, $"/Member/Log/Email/{ids[0]}/Delete")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await AppFixture.DeleteAsync(client, $"/Member/Log/Email/{ids[0]}/Delete")).StatusCode);
        await client.PostAsync("/Member/Log/Email/Delete", Ids(ids[1]));
        Assert.False(await context.EmailLog.AnyAsync(log => ids.Contains(log.ID)));
    }

    /// <summary>
    /// Two failed logins are made. The first uses the real email, a wrong password and an iPhone
    /// user agent. The second uses an account that doesn't exist, made by prefixing "nobody". Both
    /// accounts end with the email, so EndsWith finds both, and ordering by ID puts them in the
    /// order they were sent.
    /// </summary>
    [Fact]
    public async Task LoginLogShowsTheClientAndDeletes()
    {
        var client = await app.SignedInAsync();
        var email = await RegisterApiMemberAsync(client);
        var login = new HttpRequestMessage(HttpMethod.Post, "/api/auth/login") { Content = JsonContent.Create(new { email, password = "wrong" }) };
        login.Headers.UserAgent.ParseAdd("Mozilla/5.0 (iPhone; CPU iPhone OS 17_0 like Mac OS X) Mobile/15E148");
        await client.SendAsync(login);
        await client.PostAsJsonAsync("/api/auth/login", new { email = "nobody" + email, password = "x" });
        using var context = ContextFactory.Create;
        var logs = await context.LoginLog.Where(log => log.Account!.EndsWith(email)).OrderBy(log => log.ID).ToListAsync();

        var page = await client.GetStringAsync($"/Member/Log/Login?search=1&keyword=nobody{Uri.EscapeDataString(email)}");
        // The cell markers make the check exact: the unprefixed email must not appear as a whole
        // cell.
        Assert.Contains(">nobody" + email + "<", page);
        Assert.DoesNotContain(">" + email + "<", page);
        var view = await client.GetStringAsync($"/Member/Log/Login/{logs[0].ID}");
        // The detail view is expected to show the user agent parsed into device and platform, with
        // "iPhone OS 17_0" becoming "iOS 17.0".
        Assert.Contains("iOS 17.0", view);
        Assert.Contains("iPhone", view);
        // Opening the unknown account's log gives 404. Its Delete URL answers GET with 405, so
        // deletes must be posted.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/Member/Log/Login/{logs[1].ID}")).StatusCode);
        Assert.Equal(HttpStatusCode.MethodNotAllowed, (await client.GetAsync($"/Member/Log/Login/{logs[0].ID}/Delete")).StatusCode);
        await AppFixture.DeleteAsync(client, $"/Member/Log/Login/{logs[0].ID}/Delete");
        await client.PostAsync("/Member/Log/Login/Delete", Ids(logs[1].ID));
        Assert.False(await context.LoginLog.AnyAsync(log => log.Account!.EndsWith(email)));
    }

    /// <summary>
    /// Three logs sharing one unique BeforeName are written straight to the database. With
    /// perPage=2, page 2 should hold "one" but not "three", so the list shows later rows first.
    /// </summary>
    [Fact]
    public async Task NameLogPagesAndDeletes()
    {
        var client = await app.SignedInAsync();
        var member = await CreateMemberAsync(client);
        var before = Unique("b");
        using var context = ContextFactory.Create;
        var logs = new[] { "one", "two", "three" }.Select(after => new NameChangeLog
            { MemberID = member.ID, BeforeName = before, AfterName = after, CreatedAt = DateTime.Now }).ToList();
        context.NameChangeLog.AddRange(logs);
        // Saving assigns the IDs that the delete calls below use.
        await context.SaveChangesAsync();

        var page = await client.GetStringAsync($"/Member/Log/Name?search=1&keyword={before}&perPage=2&page=2");
        Assert.Contains(">one<", page);
        Assert.DoesNotContain(">three<", page);
        Assert.Equal(HttpStatusCode.OK, (await AppFixture.DeleteAsync(client, $"/Member/Log/Name/{logs[0].ID}/Delete")).StatusCode);
        // Skip(1) leaves the logs for "two" and "three", which the batch form deletes.
        await client.PostAsync("/Member/Log/Name/Delete", Ids(logs.Skip(1).Select(log => log.ID)));
        Assert.False(await context.NameChangeLog.AsNoTracking().AnyAsync(log => log.BeforeName == before));
    }
}
