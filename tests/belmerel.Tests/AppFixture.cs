using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;

namespace belmerel.Tests;

/// <summary>
/// The program as it starts, on databases of its own in a temporary folder; Redis and the SMTP
/// stand-in must be running (scripts/services.sh).
/// </summary>
public class AppFixture : WebApplicationFactory<Program>
{
    public string Folder { get; } = Directory.CreateTempSubdirectory("belmerel-tests-").FullName;

    public static string MailFolder { get; } = Path.Combine(RepositoryRoot(), "stubs", "smtp", "mail");

    protected override void ConfigureWebHost(Microsoft.AspNetCore.Hosting.IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:DefaultConnection", $"Data Source={Path.Combine(Folder, "app.db")}");
        builder.UseSetting("ConnectionStrings:PageConnection", $"Data Source={Path.Combine(Folder, "page.db")}");
    }

    public HttpClient Anonymous() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    /// <summary>A client signed in as a new account, registered on Identity's Register page.</summary>
    public async Task<HttpClient> SignedInAsync(string? email = null)
    {
        var client = Anonymous();
        email ??= $"admin{Guid.NewGuid():N}@test.local";
        var response = await PostFormAsync(client, "/Identity/Account/Register", new()
        {
            ["Input.Email"] = email,
            ["Input.Password"] = "Passw0rd!",
            ["Input.ConfirmPassword"] = "Passw0rd!",
        });
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        return client;
    }

    /// <summary>Posts a form of the page, with the page's anti-forgery token.</summary>
    public static async Task<HttpResponseMessage> PostFormAsync(HttpClient client, string url, Dictionary<string, string> fields, string? formPage = null)
    {
        var page = await client.GetStringAsync(formPage ?? url);
        var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"");
        if (token.Success) fields["__RequestVerificationToken"] = token.Groups[1].Value;
        return await client.PostAsync(url, new FormUrlEncodedContent(fields));
    }

    /// <summary>Posts a delete button's form, with the anti-forgery token of the signed-in client.</summary>
    public static Task<HttpResponseMessage> DeleteAsync(HttpClient client, string url) => PostFormAsync(client, url, new(), "/");

    /// <summary>Posts the page's form as a browser does with every checkbox unticked.</summary>
    public static async Task<HttpResponseMessage> PostUntickedAsync(HttpClient client, string url)
    {
        var fields = Regex.Matches(await client.GetStringAsync(url), "<input (?![^>]*type=\"checkbox\")[^>]*?name=\"([^\"]+)\"[^>]*?value=\"([^\"]*)\"")
            .Select(match => KeyValuePair.Create(WebUtility.HtmlDecode(match.Groups[1].Value), WebUtility.HtmlDecode(match.Groups[2].Value)));
        return await client.PostAsync(url, new FormUrlEncodedContent(fields));
    }

    /// <summary>The newest mail to the address that arrived at the SMTP stand-in, decoded.</summary>
    public static async Task<string> MailToAsync(string address)
    {
        for (int i = 0; i < 50; i++)
        {
            var mail = Directory.Exists(MailFolder)
                ? Directory.GetFiles(MailFolder, "*.eml").OrderByDescending(File.GetLastWriteTimeUtc)
                    .Select(File.ReadAllText).FirstOrDefault(text => text.Contains(address))
                : null;
            if (mail != null) return Decode(mail);
            await Task.Delay(100);
        }
        throw new Xunit.Sdk.XunitException($"No mail to {address} arrived.");
    }

    private static string Decode(string mail)
    {
        var parsed = MimeKit.MimeMessage.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(mail)));
        return parsed.Subject + "\n" + (parsed.HtmlBody ?? parsed.TextBody);
    }

    private static string RepositoryRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs"))) dir = dir.Parent;
        return dir!.FullName;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture> { }
