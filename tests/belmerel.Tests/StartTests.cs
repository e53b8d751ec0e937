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
    public async Task ConfigsAnswerTheSeededSettings()
    {
        var json = JsonDocument.Parse(await app.Anonymous().GetStringAsync("/api/system/configs")).RootElement;

        Assert.Equal(200, json.GetProperty("head").GetProperty("code").GetInt32());
        Assert.Equal("2525", json.GetProperty("body").GetProperty("smtp:Port").GetString());
    }
}
