using belmerel.Constants;
using belmerel.Repository;

namespace belmerel.Services;

public enum HyperLinkType
{
    Verification,
}

public static class HyperLinkFactory
{
    /// <summary>A link to the API that carries a new e-mail token (escaped, since it travels in the path).</summary>
    public static string Create(HyperLinkType type, string Email, AdditionalData? AdditionalData = null)
    {
        var token = new EmailVerifyTokenRepository()
            .GenerateTokenAsync(Email, VerificationType.Registration, AdditionalData).GetAwaiter().GetResult();
        return $"{Globals.Config.BaseURL.TrimEnd('/')}/api/auth/verify-email/{Uri.EscapeDataString(token)}";
    }
}
