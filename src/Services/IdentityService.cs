using System.Security.Claims;
using belmerel.Models.Account;

namespace belmerel.Services;

public static class IdentityService
{
    /// <summary>The claims of a member's access token; the member's ID comes last and names the Identity user too.</summary>
    public static IEnumerable<Claim> Verified(Member member) =>
    [
        new(ClaimTypes.Email, member.Email),
        new(ClaimTypes.Name, member.Name ?? string.Empty),
        new(ClaimTypes.NameIdentifier, member.ID.ToString()),
    ];
}
