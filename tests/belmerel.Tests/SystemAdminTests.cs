/*
 * Exercises the signed-in System admin pages through the shared "app" fixture. Each test posts
 * forms with AppFixture.PostFormAsync, then either reads the page back or looks for the mail that
 * arrived. Tests that change the Basic settings post StandIn("belmerel") again in a finally block,
 * so later tests send mail through localhost port 2525 again. The four section tests share
 * AssertStoresAndKeepsUnsentAsync, which checks that a partial post changes only the field it
 * sends.
 */
using System.Net;

namespace belmerel.Tests;

[Collection("app")]
public class SystemAdminTests(AppFixture app)
{
    /// <summary>
    /// Builds a complete Basic form. The port defaults to "2525", the value the restore posts use,
    /// so passing "1" is how a test points mail somewhere else.
    /// </summary>
    private static Dictionary<string, string> StandIn(string senderName, string port = "2525") => new()
    {
        ["site_name"] = "belmerel", ["from_name"] = senderName, ["smtp_server"] = "localhost", ["smtp_port"] = port,
        ["smtp_username"] = "noreply@belmerel.local", ["smtp_password"] = "smtp-pass",
    };

    private static async Task<HttpResponseMessage> SendTestMailAsync(HttpClient client, string address) =>
        await AppFixture.PostFormAsync(client, "/System/Test", new() { ["toAddress"] = address });

    [Fact]
    public async Task BasicStoresTheSettingsAndTheNextMailUsesThem()
    {
        var client = await app.SignedInAsync();
        // The Guid makes the sender name unique, so neither the page check nor the From check can
        // match a value left by another test.
        var sender = $"Sender {Guid.NewGuid():N}";
        try
        {
            var form = StandIn(sender);
            // root_id is added on top of StandIn, so the page read back shows that a field outside
            // StandIn was stored as well.
            form["root_id"] = "root-admin";
            var saved = await AppFixture.PostFormAsync(client, "/System/Basic", form);
            Assert.Equal(HttpStatusCode.OK, saved.StatusCode);
            var page = await client.GetStringAsync("/System/Basic");
            Assert.Contains($"value=\"{sender}\"", page);
            Assert.Contains("value=\"root-admin\"", page);

            var address = $"basic{Guid.NewGuid():N}@test.local";
            Assert.Equal(HttpStatusCode.Redirect, (await SendTestMailAsync(client, address)).StatusCode);
            await AppFixture.MailToAsync(address);
            // Several .eml files can share the folder, so the file is picked by whether its text
            // contains this test's unique address. First throws if no file does.
            var file = Directory.GetFiles(AppFixture.MailFolder, "*.eml").First(f => File.ReadAllText(f).Contains(address));
            // The From display name shows the mail was built from the from_name that was just
            // saved.
            Assert.Equal(sender, MimeKit.MimeMessage.Load(file).From.Mailboxes.Single().Name);
        }
        finally
        {
            await AppFixture.PostFormAsync(client, "/System/Basic", StandIn("belmerel"));
        }
    }

    [Fact]
    public async Task BasicSmtpPortIsTheOneTheMailGoesThrough()
    {
        var client = await app.SignedInAsync();
        try
        {
            await AppFixture.PostFormAsync(client, "/System/Basic", StandIn("belmerel", "1"));
            // With port 1 the send is expected to fail. Record.ExceptionAsync catches either an
            // exception from the request or a failed Redirect assertion, and either one counts.
            var failed = await Record.ExceptionAsync(async () =>
                Assert.Equal(HttpStatusCode.Redirect, (await SendTestMailAsync(client, "closed@test.local")).StatusCode));
            Assert.NotNull(failed);
        }
        finally
        {
            await AppFixture.PostFormAsync(client, "/System/Basic", StandIn("belmerel"));
        }
        // Once the finally block has put port 2525 back, a send to a new unique address must
        // arrive, so the stored port takes effect on the next send.
        var address = $"restored{Guid.NewGuid():N}@test.local";
        await SendTestMailAsync(client, address);
        await AppFixture.MailToAsync(address);
    }

    [Fact]
    public async Task BasicWithoutSiteNameGoesToTheErrorPageAndStoresNothing()
    {
        var client = await app.SignedInAsync();
        // The form lacks site_name, which should send the user to the error page and leave root_id
        // unstored.
        var response = await AppFixture.PostFormAsync(client, "/System/Basic", new() { ["root_id"] = "nameless-root" });

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal("/System/Basic/Error", response.Headers.Location!.OriginalString);
        Assert.Contains("<h1>Error</h1>", await client.GetStringAsync("/System/Basic/Error"));
        // "nameless-root" is posted nowhere else, so its absence shows the rejected post wrote
        // nothing.
        Assert.DoesNotContain("nameless-root", await client.GetStringAsync("/System/Basic"));
    }

    /// <summary>Posts all the form's fields, then one: the page shows the first post with that one field changed.</summary>
    private async Task AssertStoresAndKeepsUnsentAsync(string postUrl, string pageUrl, Dictionary<string, string> all, string oneField)
    {
        var client = await app.SignedInAsync();
        var changed = $"changed {Guid.NewGuid():N}";
        Assert.Equal(HttpStatusCode.Redirect, (await AppFixture.PostFormAsync(client, postUrl, all, pageUrl)).StatusCode);
        // The second post sends only oneField, so any other field the server cleared because its
        // key was missing would disappear from the page.
        Assert.Equal(HttpStatusCode.Redirect, (await AppFixture.PostFormAsync(client, postUrl, new() { [oneField] = changed }, pageUrl)).StatusCode);

        var page = await client.GetStringAsync(pageUrl);
        Assert.Contains(changed, page);
        // Any __RequestVerificationToken entry is skipped because it is not a setting the page
        // shows. Every other value from the first post must still appear.
        foreach (var (field, value) in all.Where(f => f.Key != oneField && f.Key != "__RequestVerificationToken"))
            Assert.Contains(value, page);
    }

    [Fact]
    public Task CompanyStoresThePostedFieldsAndKeepsTheOthers() =>
        AssertStoresAndKeepsUnsentAsync("/System/Company", "/System/Company", new()
        {
            ["company_intro"] = "We make tea", ["company_zip_code"] = "12 Tea Road", ["company_description"] = "Since 1990",
        }, "company_intro");

    [Fact]
    public Task MetaStoresThePostedFieldsAndKeepsTheOthers() =>
        AssertStoresAndKeepsUnsentAsync("/System/Meta", "/System/Meta", new()
        {
            ["meta_title"] = "Tea shop", ["meta_description"] = "Fresh green tea",
        }, "meta_description");

    [Fact]
    public Task RegisterStoresThePostedFieldsAndKeepsTheOthers() =>
        AssertStoresAndKeepsUnsentAsync("/System/Register", "/System/Register", new()
        {
            ["title"] = "Join us", ["description"] = "Sign up here", ["keyword"] = "tea",
        }, "keyword");

    /// <summary>
    /// Template posts to /System/Template but reads its values back from /System/Template/Email.
    /// </summary>
    [Fact]
    public Task TemplateStoresThePostedFieldsAndKeepsTheOthers() =>
        AssertStoresAndKeepsUnsentAsync("/System/Template", "/System/Template/Email", new()
        {
            ["subject"] = "Hello there", ["message"] = "Welcome aboard",
        }, "subject");

    [Fact]
    public async Task EnvsShowsTheEnvironmentVariables()
    {
        var client = await app.SignedInAsync();
        var value = $"pool-{Guid.NewGuid():N}";
        // The value is unique and is cleared in finally, so no later test sees POOL.
        Environment.SetEnvironmentVariable("POOL", value);
        try
        {
            Assert.Contains($"<th>POOL</th><td>{value}</td>", await client.GetStringAsync("/System/Envs"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("POOL", null);
        }
    }

    [Fact]
    public async Task ServerShowsTheMachine()
    {
        var page = await (await app.SignedInAsync()).GetStringAsync("/System/Server");

        Assert.Contains($"<td>{System.Runtime.InteropServices.RuntimeInformation.OSArchitecture}</td>", page);
        // The memory pattern needs a leading nonzero digit, so a zero or empty figure fails. Any
        // whole number passes for processor idle.
        Assert.Matches(@"Available memory \(MB\)</th><td>[1-9][0-9.]*</td>", page);
        Assert.Matches(@"Processor idle \(%\)</th><td>\d+</td>", page);
    }

    [Fact]
    public async Task TestSendsTheTestMail()
    {
        var client = await app.SignedInAsync();
        var address = $"test{Guid.NewGuid():N}@test.local";

        Assert.Equal(HttpStatusCode.Redirect, (await SendTestMailAsync(client, address)).StatusCode);
        // The mail found for the unique address must contain the fixed test-mail text.
        Assert.Contains("产品测试邮件", await AppFixture.MailToAsync(address));
    }
}
