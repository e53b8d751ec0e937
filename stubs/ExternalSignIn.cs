// Stand-in for an external sign-in provider (Google etc.), which cannot be reached from this environment.
// When challenged, it immediately "signs in" the configured e-mail address into the external cookie scheme
// with the challenge's AuthenticationProperties and redirects back, as a real OAuth callback would.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Stubs;

public class ExternalSignInOptions : AuthenticationSchemeOptions
{
    public string Email { get; set; } = "";
    public string? SignInScheme { get; set; } = "Identity.External";
}

public class ExternalSignInHandler : AuthenticationHandler<ExternalSignInOptions>
{
    public ExternalSignInHandler(IOptionsMonitor<ExternalSignInOptions> options, ILoggerFactory logger, UrlEncoder encoder)
        : base(options, logger, encoder) { }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync() => Task.FromResult(AuthenticateResult.NoResult());

    protected override async Task HandleChallengeAsync(AuthenticationProperties properties)
    {
        var email = Options.Email;
        var identity = new ClaimsIdentity(new[]
        {
            new Claim(ClaimTypes.NameIdentifier, email),
            new Claim(ClaimTypes.Email, email),
            new Claim(ClaimTypes.Name, email),
        }, Scheme.Name);
        var principal = new ClaimsPrincipal(identity);

        // Keep properties (and their Items, e.g. "LoginProvider") as given: Identity's GetExternalLoginInfoAsync reads them.
        await Context.SignInAsync(Options.SignInScheme, principal, properties);

        var redirect = string.IsNullOrEmpty(properties.RedirectUri) ? "/" : properties.RedirectUri;
        Response.Redirect(redirect);
    }
}

public static class ExternalSignInExtensions
{
    public static AuthenticationBuilder AddExternalSignInStub(this AuthenticationBuilder builder, string scheme,
        string displayName, Action<ExternalSignInOptions> configure)
        => builder.AddScheme<ExternalSignInOptions, ExternalSignInHandler>(scheme, displayName, configure);
}
