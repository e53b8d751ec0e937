/*
 * Checks two anonymous entry points against the shared "app" fixture. An admin page must redirect
 * to the Identity login path. The public configs API must answer code 200 with seeded keys such as
 * site:name, while leaving out every key that starts with jwt: or smtp:.
 */
using System.Net;
using System.Text.Json;

namespace belmerel.Tests;

[Collection("app")]
public class StartTests(AppFixture app)
{
    [Fact]
    public async Task AnonymousAdminPageGoesToSignIn()
    {
        var response = await app.Anonymous().GetAsync("/Page/Document");

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.StartsWith("/Identity/Account/Login", response.Headers.Location!.PathAndQuery);
    }

    [Fact]
    public async Task ConfigsAnswerTheSeededSettingsWithoutTheSecrets()
    {
        var json = JsonDocument.Parse(await app.Anonymous().GetStringAsync("/api/system/configs")).RootElement;

        Assert.Equal(200, json.GetProperty("head").GetProperty("code").GetInt32());
        var keys = json.GetProperty("body").EnumerateObject().Select(config => config.Name).ToList();
        Assert.Contains("site:name", keys);
        Assert.DoesNotContain(keys, key => key.StartsWith("jwt:") || key.StartsWith("smtp:"));
    }
}
