/*
 * Checks and renews the caller's API access token, handing validation and issuing to
 * IJwtAuthService. Verification prefers the access-token cookie and falls back to the
 * Authorization header. Refresh reads only the refresh-token cookie and, when it validates and
 * maps to a member, issues a new access token. Every failure is a ResultDto with code 401.
 */
using belmerel.Constants;
using belmerel.DTOs.Response;
using belmerel.Services.IServices;

namespace belmerel.Services;

public class TokenService(IJwtAuthService jwtAuthService) : ITokenService
{
    public const int Unauthorized = 401;

    /// <summary>The access token of the cookie, or else of the Authorization header.</summary>
    public ResultDto VerifyAccessToken(HttpContext context)
    {
        string? token = context.Request.Cookies[TokenType.AccessToken];
        string header = context.Request.Headers.Authorization.ToString();
        // The header is used only when the cookie is missing or empty, and the scheme match
        // ignores case, so "bearer abc" yields the token "abc".
        if (string.IsNullOrEmpty(token) && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            token = header["Bearer ".Length..].Trim();

        var member = string.IsNullOrEmpty(token) ? null : jwtAuthService.GetMemberFromAccessToken(token);
        if (member is null) return ResultDto.Fail("유효하지 않은 토큰입니다.", Unauthorized);

        return ResultDto.Success(new { member.ID, member.Email, member.Name });
    }

    public async Task<ResultDto> TokenRefreshAsync(HttpContext context)
    {
        // A missing cookie becomes an empty string, so ValidateRefreshToken never receives null.
        string refreshToken = context.Request.Cookies[TokenType.RefreshToken] ?? string.Empty;
        if (!await jwtAuthService.ValidateRefreshToken(refreshToken))
            return ResultDto.Fail("유효하지 않은 토큰입니다.", Unauthorized);

        var member = await jwtAuthService.GetMemberFromRefreshToken(refreshToken);
        if (member is null) return ResultDto.Fail("회원을 찾을 수 없습니다.", Unauthorized);

        return ResultDto.Success(new { accessToken = jwtAuthService.SetAccessTokenAndCookie(member) });
    }
}
