/*
 * Integration tests that drive the admin site over HTTP through the shared AppFixture, covering
 * plain pages, Identity account flows and the Director and BBS admin forms. Tests build e-mail
 * addresses and role names from GUIDs so that tests sharing the fixture's data do not collide.
 * Helpers read users through a scoped UserManager, take the link from the mail last sent to an
 * address, and post url-encoded forms. Assertions check status codes, redirect targets and HTML
 * fragments, then confirm the effects in the Identity store or an EF context.
 */
using System.Net;
using static System.Net.HttpStatusCode;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using belmerel.Constants;
using belmerel.Models.Interfaces;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;

namespace belmerel.Tests;

/// <summary>
/// Tests in the same xUnit collection share one AppFixture and do not run in parallel with each
/// other.
/// </summary>
[Collection("app")]
public class AdminSiteTests(AppFixture app)
{
    /// <summary>
    /// UserManager is a scoped service, so each call creates its own scope and reads users freshly
    /// from the store.
    /// </summary>
    private async Task<T> Users<T>(Func<UserManager<IUser>, Task<T>> work)
    {
        using var scope = app.Services.CreateScope();
        return await work(scope.ServiceProvider.GetRequiredService<UserManager<IUser>>());
    }

    private static string Email(string who) => $"{who}{Guid.NewGuid():N}@test.local";

    private Task<IUser> UserAsync(string email) => Users(users => users.FindByEmailAsync(email))!;

    /// <summary>
    /// Takes the first single-quoted href in the mail, HTML-decodes it so "&amp;amp;" becomes
    /// "&amp;", and keeps only the path and query for the test client.
    /// </summary>
    private static async Task<string> LinkMailedToAsync(string email) =>
        new Uri(WebUtility.HtmlDecode(Regex.Match(await AppFixture.MailToAsync(email), "href='([^']+)'").Groups[1].Value)).PathAndQuery;

    /// <summary>
    /// Fields are tuples rather than a dictionary so a name can repeat, as the multi-value Roles
    /// and Permissions posts need.
    /// </summary>
    private static Task<HttpResponseMessage> Post(HttpClient client, string url, params (string, string)[] fields) =>
        client.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))));

    [Fact]
    public async Task HomeLinksAllAnswerAndPrivacyAndErrorShow()
    {
        var client = await app.SignedInAsync();

        // Every root-relative href on the home page must answer with something other than 404.
        // Pairing the status with link.Value makes a failed assertion show which link was broken.
        foreach (Match link in Regex.Matches(await client.GetStringAsync("/"), "href=\"(/[^\"]*)\""))
            Assert.NotEqual((link.Value, NotFound), (link.Value, (await client.GetAsync(link.Groups[1].Value)).StatusCode));
        Assert.Contains("<h1>Privacy</h1>", await client.GetStringAsync("/Home/Privacy"));
        Assert.Contains("Request ID", await client.GetStringAsync("/Home/Error"));
    }

    [Fact]
    public async Task RegisteredAccountSignsInAndReachesAdminPages()
    {
        var email = Email("signin");
        await app.SignedInAsync(email);
        var client = app.Anonymous();
        // An anonymous request for an admin page is redirected to the Identity login page.
        Assert.StartsWith("/Identity/Account/Login", (await client.GetAsync("/Director/Role")).Headers.Location!.PathAndQuery);

        var login = await AppFixture.PostFormAsync(client, "/Identity/Account/Login",
            new() { ["Input.Email"] = email, ["Input.Password"] = "Passw0rd!" });

        // A successful form login answers with a redirect, after which the same client's cookie
        // opens the admin page.
        Assert.Equal(Redirect, login.StatusCode);
        Assert.Equal(OK, (await client.GetAsync("/Director/Role")).StatusCode);
    }

    [Fact]
    public async Task RegistrationMailLinkConfirmsTheAccount()
    {
        var email = Email("confirm");
        var client = await app.SignedInAsync(email);

        // The mailed confirmation link redirects to /Identity, which in turn redirects to the site
        // root.
        var response = await client.GetAsync(await LinkMailedToAsync(email));

        Assert.Equal("/Identity", response.Headers.Location!.OriginalString);
        Assert.Equal("/", (await client.GetAsync("/Identity")).Headers.Location!.OriginalString);
        Assert.True((await UserAsync(email)).EmailConfirmed);
    }

    [Fact]
    public async Task ConfirmEmailFailuresLandOnPagesThatExist()
    {
        var email = Email("badcode");
        var client = await app.SignedInAsync(email);
        var link = await LinkMailedToAsync(email);

        // A non-numeric userId goes back to /Identity, an unknown userId gives 404, and a code
        // with extra characters goes to the error page. The account stays unconfirmed throughout.
        Assert.Equal("/Identity", (await client.GetAsync("/Identity/Account/ConfirmEmail?userId=x")).Headers.Location!.OriginalString);
        Assert.Equal(NotFound, (await client.GetAsync(link.Replace("userId=", "userId=0"))).StatusCode);
        var bad = await client.GetAsync(link.Replace("code=", "code=QUFB"));
        Assert.Equal("/Identity/Error", bad.Headers.Location!.OriginalString);
        Assert.False((await UserAsync(email)).EmailConfirmed);
    }

    [Fact]
    public async Task EmailChangeLinkChangesEmailAndUserName()
    {
        var email = Email("old");
        var changed = email.Replace("old", "new");
        var client = await app.SignedInAsync(email);
        await AppFixture.PostFormAsync(client, "/Identity/Account/Manage/Email?handler=ChangeEmail",
            new() { ["Input.NewEmail"] = changed }, "/Identity/Account/Manage/Email");
        var link = await LinkMailedToAsync(changed);

        // The tampered code fails first and leaves the change pending, so the real link still
        // works afterwards and changes UserName along with the e-mail.
        Assert.Equal("/Identity/Error", (await client.GetAsync(link.Replace("code=", "code=QUFB"))).Headers.Location!.OriginalString);
        Assert.Contains("Thank you for confirming your email change.", await client.GetStringAsync(link));
        Assert.Equal(changed, (await UserAsync(changed)).UserName);
    }

    /// <summary>
    /// Posts the provider choice, then follows the challenge redirect. The External scheme's
    /// handler signs in its configured address and redirects back, and the callback's response is
    /// returned.
    /// </summary>
    private static async Task<HttpResponseMessage> ExternalCallbackAsync(HttpClient client)
    {
        var challenge = await AppFixture.PostFormAsync(client, "/Identity/Account/ExternalLogin?returnUrl=%2F",
            new() { ["provider"] = "External" }, "/Identity/Account/Login");
        return await client.GetAsync(challenge.Headers.Location);
    }

    [Fact]
    public async Task ExternalLoginCreatesLinksAndThenSignsStraightIn()
    {
        const string email = "external.user@belmerel.local";
        var client = app.Anonymous();
        var form = await ExternalCallbackAsync(client);
        // A first external login shows a confirmation form prefilled with the provider's e-mail.
        Assert.Contains($"value=\"{email}\"", await form.Content.ReadAsStringAsync());
        var confirm = "/Identity/Account/ExternalLogin?returnUrl=%2F&handler=Confirmation";
        var formPage = form.RequestMessage!.RequestUri!.PathAndQuery;

        // An invalid address re-renders the form with a validation message. A valid one creates
        // the account, links the External login and signs in with a redirect to the root.
        var invalid = await AppFixture.PostFormAsync(client, confirm, new() { ["Input.Email"] = "not-an-email" }, formPage);
        Assert.Contains("not a valid e-mail", await invalid.Content.ReadAsStringAsync());
        var created = await AppFixture.PostFormAsync(client, confirm, new() { ["Input.Email"] = email }, formPage);

        Assert.Equal("/", created.Headers.Location!.OriginalString);
        Assert.Equal(OK, (await client.GetAsync("/Director/User")).StatusCode);
        var logins = await Users(async users => await users.GetLoginsAsync((await users.FindByNameAsync(email))!));
        Assert.Equal("External", Assert.Single(logins).LoginProvider);
        Assert.Equal(email, await Users(async users => (await users.FindByNameAsync(email))!.Email));
        // A fresh client whose external login is already linked is signed straight in and
        // redirected to the root.
        var again = app.Anonymous();
        Assert.Equal("/", (await ExternalCallbackAsync(again)).Headers.Location!.OriginalString);
        Assert.Equal(OK, (await again.GetAsync("/Director/User")).StatusCode);
    }

    [Fact]
    public async Task AccessDeniedAndErrorPagesRender()
    {
        var client = app.Anonymous();

        Assert.Contains("<h1>Access denied</h1>", await client.GetStringAsync("/Identity/Account/AccessDenied"));
        Assert.Contains("Request ID", await client.GetStringAsync("/Identity/Error"));
    }

    private static async Task<string> AddRoleAsync(HttpClient client, string name)
    {
        // Creating a role answers with JSON whose "id" property holds the new role's id.
        var response = await Post(client, "/Director/Role", ("role_name", name));
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetString()!;
    }

    [Fact]
    public async Task PostedRolesReplaceTheUsersRoles()
    {
        var client = await app.SignedInAsync();
        var (first, second) = ($"first{Guid.NewGuid():N}", $"second{Guid.NewGuid():N}");
        await AddRoleAsync(client, first);
        await AddRoleAsync(client, second);
        var email = Email("member");
        await app.SignedInAsync(email);
        var id = (await UserAsync(email)).Id;

        var list = await client.GetStringAsync("/Director/User");
        Assert.Contains($"href=\"/Director/User/{id}\"", list);
        Assert.Contains($"value=\"{first}\"", list);
        Assert.Contains(email, await client.GetStringAsync($"/Director/User/{id}"));
        // The second post replaces the role set from the first instead of adding to it, leaving
        // only the second role.
        await Post(client, "/Director/User", ("ID", id), ("User", id), ("Roles", first));
        Assert.Equal(OK, (await Post(client, "/Director/User", ("ID", id), ("User", id), ("Roles", second))).StatusCode);

        Assert.Equal([second], await Users(async users => await users.GetRolesAsync((await users.FindByIdAsync(id))!)));
    }

    [Fact]
    public async Task OnlyAnAdminGrantsAdmin()
    {
        var actorEmail = Email("actor");
        var client = await app.SignedInAsync(actorEmail);
        var email = Email("grantee");
        await app.SignedInAsync(email);
        var id = (await UserAsync(email)).Id;

        // A non-admin cannot grant Admin, in any letter case. Once the actor is made Admin the
        // grant succeeds. A post with no Roles from the fixture's default account, which would
        // remove Admin, is refused.
        var refused = await Post(client, "/Director/User", ("ID", id), ("User", id), ("Roles", "Admin"));
        var otherCase = await Post(client, "/Director/User", ("ID", id), ("User", id), ("Roles", "aDMIN"));
        await Users(async users => await users.AddToRoleAsync((await users.FindByEmailAsync(actorEmail))!, "Admin"));
        var granted = await Post(client, "/Director/User", ("ID", id), ("User", id), ("Roles", "Admin"));
        var stripped = await Post(await app.SignedInAsync(), "/Director/User", ("ID", id), ("User", id));

        Assert.Equal((BadRequest, BadRequest, BadRequest), (refused.StatusCode, otherCase.StatusCode, stripped.StatusCode));
        Assert.Equal(OK, granted.StatusCode);
        Assert.True(await Users(async users => await users.IsInRoleAsync((await users.FindByIdAsync(id))!, "Admin")));
    }

    [Fact]
    public async Task UnknownIdsAndMissingValuesAnswerAsTheCodeSays()
    {
        var client = await app.SignedInAsync();

        // Each malformed or unknown id, and an empty role name, must answer with exactly the
        // status expected here: 400 or 404.
        Assert.Equal(BadRequest, (await client.GetAsync("/Director/User/nobody")).StatusCode);
        Assert.Equal(NotFound, (await Post(client, "/Director/User", ("ID", "x"), ("User", "nobody"))).StatusCode);
        Assert.Equal(BadRequest, (await Post(client, "/Director/Role", ("role_name", ""))).StatusCode);
        Assert.Equal(NotFound, (await client.GetAsync("/Director/ManagePermissions?roleID=nobody")).StatusCode);
        Assert.Equal(NotFound, (await client.GetAsync("/Director/Attach?userID=nobody")).StatusCode);
        Assert.Equal(NotFound, (await Post(client, "/Director", ("UserID", "nobody"), ("Permissions", "p"))).StatusCode);
    }

    [Fact]
    public async Task RolePermissionsAreListedAndReplaced()
    {
        var client = await app.SignedInAsync();
        var name = $"role{Guid.NewGuid():N}";
        var id = await AddRoleAsync(client, name);
        // The last and second-to-last entries of the generated permission list.
        var (keep, drop) = (Permission(1), Permission(2));
        Assert.Contains($"ManagePermissions?roleID={id}", await client.GetStringAsync("/Director/Role"));

        await Post(client, "/Director/ManagePermissions", ("RoleID", id), ("Permissions", drop));
        await Post(client, "/Director/ManagePermissions", ("RoleID", id), ("Permissions", keep));
        var page = await client.GetStringAsync($"/Director/ManagePermissions?roleID={id}");

        // The page shows one checkbox per generated permission, and only the permission posted
        // last is checked.
        Assert.Equal(Permissions.GeneratePermissions().Count, Regex.Matches(page, "type=\"checkbox\"").Count);
        Assert.Single(Regex.Matches(page, "checked="));
        Assert.Contains($"value=\"{keep}\" checked", page);
    }

    // FOREX's, whose names need no HTML encoding.
    private static string Permission(int fromEnd) => Permissions.GeneratePermissions()[^fromEnd];

    [Fact]
    public async Task UserPermissionsAreReplacedAndAListIsRequired()
    {
        var email = Email("attach");
        var client = await app.SignedInAsync(email);
        var id = (await UserAsync(email)).Id;
        // A claim that is not a permission is added to show that saving permissions leaves other
        // claims alone.
        await Users(async users => await users.AddClaimAsync((await users.FindByIdAsync(id))!, new("nickname", "kept")));

        await Post(client, "/Director", ("UserID", id), ("Permissions", Permission(1)), ("Permissions", Permission(2)));
        var saved = await Post(client, "/Director", ("UserID", id), ("Permissions", Permission(3)));
        // A post with no Permissions at all is refused with 400 instead of clearing the user's
        // permissions.
        var missing = await Post(client, "/Director", ("UserID", id));

        Assert.Equal(OK, saved.StatusCode);
        Assert.Equal(BadRequest, missing.StatusCode);
        Assert.Contains($"value=\"{Permission(3)}\" checked", await client.GetStringAsync($"/Director/Attach?userID={id}"));
        var claims = await Users(async users => await users.GetClaimsAsync((await users.FindByIdAsync(id))!));
        // The untouched nickname claim comes first, then the single permission that replaced the
        // earlier two.
        Assert.Equal(["kept", Permission(3)], claims.Select(claim => claim.Value));
    }

    [Fact]
    public async Task PostedGroupsReplaceTheListedOnes()
    {
        var client = await app.SignedInAsync();
        // The request.index fields name the list entries the binder reads, and each post of the
        // list replaces every group shown before.
        await Post(client, "/BBS/Board/Group", ("request.index", "0"), ("request[0].Order", "1"), ("request[0].Code", "old"), ("request[0].Name", "Old"));

        var response = await Post(client, "/BBS/Board/Group", ("request.index", "0"), ("request.index", "1"),
            ("request[0].Order", "2"), ("request[0].Code", "second"), ("request[0].Name", "Second"),
            ("request[1].Order", "1"), ("request[1].Code", "first"), ("request[1].Name", "First"), ("request[1].NeedPermission", "true"));
        var page = await client.GetStringAsync("/BBS/Board/Group");

        Assert.Equal(OK, response.StatusCode);
        Assert.DoesNotContain("value=\"Old\"", page);
        // Groups are listed by Order, so First (order 1) appears before Second (order 2) although
        // it was posted after it.
        Assert.True(page.IndexOf("value=\"First\"") < page.IndexOf("value=\"Second\""));
    }

    [Fact]
    public async Task AFailedGroupSaveDoesNotBreakTheNextOne()
    {
        var client = await app.SignedInAsync();
        await Post(client, "/BBS/Board/Group", ("request.index", "0"), ("request[0].Order", "1"), ("request[0].Code", "before"), ("request[0].Name", "Before"));

        // A group posted without a Name fails with 500, and the stored groups must still be only
        // the earlier one.
        var failed = await Post(client, "/BBS/Board/Group", ("request.index", "0"), ("request[0].Order", "1"), ("request[0].Code", "empty"));
        // Reads through a new EF context to see the stored state between the two posts.
        var kept = belmerel.Data.ContextFactory.Create.BoardGroup.Select(group => group.Code).ToList();
        // The next save must succeed after the failed one.
        var saved = await Post(client, "/BBS/Board/Group", ("request.index", "0"), ("request[0].Order", "1"), ("request[0].Code", "kept"), ("request[0].Name", "Kept"));

        Assert.Equal(InternalServerError, failed.StatusCode);
        Assert.Equal(["before"], kept);
        Assert.Equal(OK, saved.StatusCode);
    }

    [Fact]
    public async Task SavingWithEveryKeepUntickedRemovesEveryGroup()
    {
        var client = await app.SignedInAsync();
        await Post(client, "/BBS/Board/Group", ("request.index", "0"), ("request.index", "1"), ("request[0].Code", "a"), ("request[0].Name", "A"),
            ("request[1].Code", "b"), ("request[1].Name", "B"));

        // After the form is posted with every keep box unticked, the BoardGroup table must be
        // empty.
        Assert.Equal(OK, (await AppFixture.PostUntickedAsync(client, "/BBS/Board/Group")).StatusCode);
        Assert.Empty(belmerel.Data.ContextFactory.Create.BoardGroup);
    }
}
