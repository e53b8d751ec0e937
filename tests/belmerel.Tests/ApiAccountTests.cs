/*
 * Drives the account and authentication API end to end over HTTP, each test starting from a fresh
 * anonymous client supplied by the shared fixture. Helpers build a member step by step: register
 * with unique addresses and nicknames, read the six-digit code from the mail the fixture captured,
 * verify, then log in and put the access token on the client as a bearer header. The tests then
 * check status codes, the JSON envelope with its head and body parts, captured mail text, and rows
 * read straight from the database through the data context. Every test makes its own members, so
 * the tests do not rely on one another's data.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace belmerel.Tests;

[Collection("app")]
public class ApiAccountTests(AppFixture app)
{
    private const string Password = "Passw0rd!";

    /// <summary>
    /// Parses the whole response body and returns its root, so callers can walk the envelope's head
    /// and body properties.
    /// </summary>
    private static async Task<JsonElement> Json(HttpResponseMessage response) =>
        JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;

    /// <summary>
    /// Appends a 32-character hex GUID to the name and keeps the first 18 characters, so a
    /// one-letter prefix such as "m" leaves 17 random hex characters; a name of 18 characters or
    /// more would leave none.
    /// </summary>
    private static string Unique(string name) => $"{name}{Guid.NewGuid():N}"[..18];

    private async Task<(HttpResponseMessage Response, string Email)> RegisterAsync(HttpClient client, string? email = null, string? nickname = null)
    {
        // Unique addresses and nicknames let each registration succeed even though every test
        // shares one database.
        email ??= Unique("m") + "@api.test";
        // Sends agree as true along with the fixed password; callers pass only the field they want
        // to collide with an earlier registration.
        var response = await client.PostAsJsonAsync("/api/auth/register",
            new { email, nickname = nickname ?? Unique("n"), password = Password, agree = true });
        return (response, email);
    }

    /// <summary>
    /// Takes the first six digits wrapped in a bold tag in the captured mail; with no match,
    /// Groups[1].Value is an empty string rather than an error.
    /// </summary>
    private static async Task<string> CodeAsync(string email) =>
        Regex.Match(await AppFixture.MailToAsync(email), @"<b>(\d{6})</b>").Groups[1].Value;

    /// <summary>
    /// Captures what follows "verify-email/" up to a quote, a "&lt;" or whitespace; the
    /// forgot-password test reads its reset token with this same pattern, so that mail must also
    /// carry a verify-email/ link.
    /// </summary>
    private static async Task<string> LinkTokenAsync(string email) =>
        Regex.Match(await AppFixture.MailToAsync(email), @"verify-email/([^""<\s]+)").Groups[1].Value;

    /// <summary>A registered, verified member: its id, e-mail and a client holding its login cookies.</summary>
    private async Task<(int Id, string Email, HttpClient Client, string AccessToken)> MemberAsync()
    {
        var client = app.Anonymous();
        var (response, email) = await RegisterAsync(client);
        // The register response's body.id is the user id that the verification endpoint expects.
        int id = (await Json(response)).GetProperty("body").GetProperty("id").GetInt32();
        // Verification must come before login, since a login with an unverified address is
        // answered with 400 in the verification test.
        await client.PostAsJsonAsync("/api/auth/verification", new { userId = id, code = await CodeAsync(email) });
        var login = await LoginAsync(client, email, Password);
        string token = (await Json(login)).GetProperty("body").GetProperty("accessToken").GetString()!;
        // Set on the client's default headers so every later request from this client is
        // authenticated without passing the token again.
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return (id, email, client, token);
    }

    private static Task<HttpResponseMessage> LoginAsync(HttpClient client, string email, string password) =>
        client.PostAsJsonAsync("/api/auth/login", new { email, password });

    [Fact]
    public async Task RegisterMailsACodeAndRefusesTakenEmailOrNicknameOrInvalidBody()
    {
        var client = app.Anonymous();
        string nickname = Unique("n");
        var (response, email) = await RegisterAsync(client, nickname: nickname);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // A successful registration must already have mailed a code of exactly six digits.
        Assert.Matches(@"^\d{6}$", await CodeAsync(email));
        // Same e-mail with a new random nickname, so only the e-mail collides.
        Assert.Equal(HttpStatusCode.BadRequest, (await RegisterAsync(client, email: email)).Response.StatusCode);
        // Same nickname with a new random e-mail, so only the nickname collides.
        Assert.Equal(HttpStatusCode.BadRequest, (await RegisterAsync(client, nickname: nickname)).Response.StatusCode);
        // A malformed address with no nickname or agree fails validation, which is expected as 422
        // both in the HTTP status and in the envelope's head.code.
        var invalid = await client.PostAsJsonAsync("/api/auth/register", new { email = "not-an-email", password = Password });
        Assert.Equal(HttpStatusCode.UnprocessableEntity, invalid.StatusCode);
        Assert.Equal(422, (await Json(invalid)).GetProperty("head").GetProperty("code").GetInt32());
    }

    [Fact]
    public async Task VerificationCodeVerifiesAndAWrongCodeIsRefused()
    {
        var client = app.Anonymous();
        var (response, email) = await RegisterAsync(client);
        int id = (await Json(response)).GetProperty("body").GetProperty("id").GetInt32();
        string code = await CodeAsync(email);

        // The wrong code is picked so it can never equal the mailed one: "111111" if the real code
        // is "000000", otherwise "000000".
        var wrong = await client.PostAsJsonAsync("/api/auth/verification", new { userId = id, code = code == "000000" ? "111111" : "000000" });
        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
        // A failed verification leaves the account unverified, so login is still refused.
        Assert.Equal(HttpStatusCode.BadRequest, (await LoginAsync(client, email, Password)).StatusCode);

        var right = await client.PostAsJsonAsync("/api/auth/verification", new { userId = id, code });
        Assert.Equal(HttpStatusCode.OK, right.StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await LoginAsync(client, email, Password)).StatusCode);
    }

    [Fact]
    public async Task ResendVerifyMailsANewCodeThatVerifies()
    {
        var client = app.Anonymous();
        var (response, email) = await RegisterAsync(client);
        int id = (await Json(response)).GetProperty("body").GetProperty("id").GetInt32();
        string first = await CodeAsync(email);

        // Resending mails a second code; the test then verifies with that second code, so it
        // assumes MailToAsync returns the newest mail for the address.
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("/api/auth/resend-verify", new { userId = id })).StatusCode);
        string second = await CodeAsync(email);
        var verified = await client.PostAsJsonAsync("/api/auth/verification", new { userId = id, code = second });

        Assert.Equal(HttpStatusCode.OK, verified.StatusCode);
    }

    [Fact]
    public async Task RegistrationMailsALinkWhoseTokenVerifiesOnce()
    {
        var client = app.Anonymous();
        var (_, email) = await RegisterAsync(client);

        // An address with no registration gets 400; a registered one gets 200 and a mail holding
        // the link.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/api/auth/registration/nobody@api.test")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/api/auth/registration/{email}")).StatusCode);
        string token = await LinkTokenAsync(email);

        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/api/auth/verify-email/{token}")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await LoginAsync(client, email, Password)).StatusCode);
        // The same token used a second time is refused, so a link verifies only once.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"/api/auth/verify-email/{token}")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/api/auth/verify-email/unknown")).StatusCode);
    }

    [Fact]
    public async Task LoginGivesTokensAndCookiesRefusesAWrongPasswordAndLogsEveryAttempt()
    {
        var member = await MemberAsync();

        // The member has already logged in once inside MemberAsync, so the log ends up with three
        // attempts: success, failure, success.
        var wrong = await LoginAsync(member.Client, member.Email, "Wrong0ne!");
        var right = await LoginAsync(member.Client, member.Email, Password);

        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
        Assert.Equal(HttpStatusCode.OK, right.StatusCode);
        // The refresh token comes back as a cookie besides the tokens in the body.
        Assert.Contains(right.Headers.GetValues("Set-Cookie"), cookie => cookie.StartsWith("refresh_token="));
        var log = await Json(await member.Client.GetAsync("/api/account/login-log?type=today&page=1"));
        var items = log.GetProperty("body").GetProperty("items");
        Assert.Equal(3, items.GetArrayLength());
        // The expected sequence reads the same in both directions, so this checks the outcomes
        // without fixing the log's sort order.
        Assert.Equal([true, false, true], items.EnumerateArray().Select(item => item.GetProperty("success").GetBoolean()));
        // The member was created moments ago, so the last-month window holds no entries.
        Assert.Equal(0, (await Json(await member.Client.GetAsync("/api/account/login-log?type=last-month")))
            .GetProperty("body").GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task VerifyTokenAcceptsAValidTokenWithItsMemberAndNotAGarbledOne()
    {
        var member = await MemberAsync();

        var valid = await Json(await member.Client.GetAsync("/api/auth/verify-token"));
        var garbled = new HttpRequestMessage(HttpMethod.Get, "/api/auth/verify-token");
        // Replacing the last four characters with "AAAA" breaks the token's signature part while
        // keeping its shape.
        garbled.Headers.Authorization = new AuthenticationHeaderValue("Bearer", member.AccessToken[..^4] + "AAAA");

        Assert.Equal(member.Id, valid.GetProperty("body").GetProperty("id").GetInt32());
        // Sent from a new anonymous client, so the garbled header is the only credential on the
        // request.
        Assert.Equal(HttpStatusCode.Unauthorized, (await app.Anonymous().SendAsync(garbled)).StatusCode);
    }

    [Fact]
    public async Task RefreshTokenCookieGivesANewAccessTokenAndAnUnknownOneDoesNot()
    {
        var member = await MemberAsync();
        // A second login reads the refresh token from the response body, not from the cookie.
        string refresh = (await Json(await LoginAsync(member.Client, member.Email, Password)))
            .GetProperty("body").GetProperty("refreshToken").GetString()!;

        async Task<HttpResponseMessage> RefreshAsync(string cookie)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "/api/auth/refresh-token");
            // The cookie is written by hand because each call goes out on a new anonymous client
            // with no stored cookies; the value is URI-escaped so token characters survive the
            // header.
            request.Headers.Add("Cookie", "refresh_token=" + Uri.EscapeDataString(cookie));
            return await app.Anonymous().SendAsync(request);
        }

        var renewed = await RefreshAsync(refresh);
        Assert.Equal(HttpStatusCode.OK, renewed.StatusCode);
        // A JWT starts with "eyJ", the base64url form of its opening JSON brace and quote.
        Assert.StartsWith("eyJ", (await Json(renewed)).GetProperty("body").GetProperty("accessToken").GetString());
        Assert.Equal(HttpStatusCode.Unauthorized, (await RefreshAsync("unknown")).StatusCode);
    }

    [Fact]
    public async Task ForgotAndResetPasswordReplaceThePassword()
    {
        var member = await MemberAsync();

        // An unknown address is refused with 400, the same answer the registration resend endpoint
        // gives.
        Assert.Equal(HttpStatusCode.BadRequest, (await member.Client.GetAsync("/api/auth/forgot-password/nobody@api.test")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await member.Client.GetAsync($"/api/auth/forgot-password/{member.Email}")).StatusCode);
        string token = await LinkTokenAsync(member.Email);
        var reset = await member.Client.PostAsJsonAsync("/api/auth/reset-password", new { token, password = "Reset0ne!" });

        Assert.Equal(HttpStatusCode.OK, reset.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await LoginAsync(member.Client, member.Email, Password)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await LoginAsync(member.Client, member.Email, "Reset0ne!")).StatusCode);
        // The reset token is single-use: a second reset with it is refused.
        Assert.Equal(HttpStatusCode.BadRequest,
            (await member.Client.PostAsJsonAsync("/api/auth/reset-password", new { token, password = "Again0ne!" })).StatusCode);
    }

    [Fact]
    public async Task AccountNeedsATokenAndInfoTellsWhetherAnEmailIsTaken()
    {
        var member = await MemberAsync();

        // The account endpoints answer 401 to a client with no bearer token.
        Assert.Equal(HttpStatusCode.Unauthorized, (await app.Anonymous().GetAsync($"/api/account/Info/{member.Email}")).StatusCode);
        // is_email_valid is true for an address that is already registered and false for one that
        // is not.
        Assert.True((await Json(await member.Client.GetAsync($"/api/account/Info/{member.Email}")))
            .GetProperty("body").GetProperty("is_email_valid").GetBoolean());
        Assert.False((await Json(await member.Client.GetAsync("/api/account/Info/free@api.test")))
            .GetProperty("body").GetProperty("is_email_valid").GetBoolean());
    }

    [Fact]
    public async Task ChangeNicknameRenamesWritesTheNameChangeLogAndRefusesATakenName()
    {
        var member = await MemberAsync();
        var other = await MemberAsync();
        string nickname = Unique("r");

        var response = await member.Client.PostAsJsonAsync("/api/account/change-nickname", new { nickname });
        // The same nickname from a second member is refused once the first member holds it.
        var taken = await other.Client.PostAsJsonAsync("/api/account/change-nickname", new { nickname });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, taken.StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await member.Client.GetAsync("/api/account/login-log")).StatusCode);
        // Reads the database directly to check the name-change log row, which no API response in
        // this test exposes.
        using var context = belmerel.Data.ContextFactory.Create;
        Assert.Contains(context.NameChangeLog, log => log.MemberID == member.Id && log.AfterName == nickname);
        // verify-token returns the new nickname, so the stored member record itself was renamed.
        Assert.Equal(nickname, (await Json(await member.Client.GetAsync("/api/auth/verify-token")))
            .GetProperty("body").GetProperty("name").GetString());
    }

    [Fact]
    public async Task TheMailLogHoldsTheAddressOfTheClientThatSentTheMail()
    {
        // The admin mail is sent first with a different forwarded address, so the assertion can
        // tell the two senders apart.
        var admin = await app.SignedInAsync();
        admin.DefaultRequestHeaders.Add("X-Forwarded-For", "198.51.100.1");
        await AppFixture.PostFormAsync(admin, "/System/Test", new() { ["toAddress"] = Unique("t") + "@api.test" });
        var client = app.Anonymous();
        client.DefaultRequestHeaders.Add("X-Forwarded-For", "198.51.100.2");

        var (_, email) = await RegisterAsync(client);

        using var context = belmerel.Data.ContextFactory.Create;
        // Single requires exactly one log row for the new address, and its SenderIP must be the
        // forwarded address of the registering client, not the admin's.
        Assert.Equal("198.51.100.2", context.EmailLog.Single(log => log.ToAddress == email).SenderIP);
    }

    [Fact]
    public async Task ChangeEmailNeedsThePasswordRefusesATakenEmailAndChangesTheMembersEmail()
    {
        var member = await MemberAsync();
        var other = await MemberAsync();
        string email = Unique("e") + "@api.test";

        // A wrong password is refused even when the new address is free.
        Assert.Equal(HttpStatusCode.BadRequest, (await member.Client.PostAsJsonAsync("/api/account/change-email",
            new { email, password = "Wrong0ne!" })).StatusCode);
        // The correct password with another member's address is refused.
        Assert.Equal(HttpStatusCode.BadRequest, (await member.Client.PostAsJsonAsync("/api/account/change-email",
            new { email = other.Email, password = Password })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await member.Client.PostAsJsonAsync("/api/account/change-email",
            new { email, password = Password })).StatusCode);
        // After the change, logging in works with the new address, and the notice mail goes to
        // that new address.
        Assert.Equal(HttpStatusCode.OK, (await LoginAsync(member.Client, email, Password)).StatusCode);
        Assert.StartsWith("이메일이 변경되었습니다", await AppFixture.MailToAsync(email));
        using var context = belmerel.Data.ContextFactory.Create;
        // The member row itself holds the new address.
        Assert.Equal(email, context.Member.Find(member.Id)!.Email);
    }

    [Fact]
    public async Task ChangePasswordSendsTheNoticeAndLogsInWithTheNewPassword()
    {
        var member = await MemberAsync();

        var response = await member.Client.PostAsJsonAsync("/api/account/change-password",
            new { currentPassword = Password, newPassword = "Chang3d!" });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The notice goes to the member's address; afterwards the old password fails and the new
        // one succeeds.
        Assert.StartsWith("비밀번호가 변경되었습니다", await AppFixture.MailToAsync(member.Email));
        Assert.Equal(HttpStatusCode.BadRequest, (await LoginAsync(member.Client, member.Email, Password)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await LoginAsync(member.Client, member.Email, "Chang3d!")).StatusCode);
    }

    [Fact]
    public async Task WithdrawnAccountIsMarkedMailedAndCannotLogIn()
    {
        var member = await MemberAsync();

        // Withdraw takes no body.
        Assert.Equal(HttpStatusCode.OK, (await member.Client.PostAsync("/api/account/withdraw", null)).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await LoginAsync(member.Client, member.Email, Password)).StatusCode);
        Assert.StartsWith("회원탈퇴 안내", await AppFixture.MailToAsync(member.Email));
        using var context = belmerel.Data.ContextFactory.Create;
        var withdrawn = context.Member.Find(member.Id)!;
        // Withdrawal marks the row with IsWithdraw and a DeletedAt stamp, and the row itself stays
        // in the table.
        Assert.True(withdrawn.IsWithdraw);
        Assert.NotNull(withdrawn.DeletedAt);
    }
}
