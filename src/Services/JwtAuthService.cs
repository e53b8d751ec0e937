/*
 * Issues and checks the two login tokens: a signed JWT access token and an opaque random refresh
 * token kept in the database through RefreshTokenRepository. Signing and checking both read
 * jwt:secret from SetupService's cache, and lifetimes come from jwt:accessExpiration and
 * jwt:refreshExpiration in minutes. The Set methods create a token and attach it as an HttpOnly,
 * Secure, SameSite=Strict cookie on the current response. The refresh variant also saves the token
 * against the member's ID, so the member can later be recovered from either cookie value.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using belmerel.Models.Account;
using belmerel.Repository;
using belmerel.Constants;

namespace belmerel.Services
{
    public class JwtAuthService : IJwtAuthService
    {

        /// <summary>
        /// Signs with HMAC-SHA256 over the UTF-8 bytes of the secret text, the same key the
        /// validating methods rebuild; expiry is UTC, so an accessExpiration of 15 makes the token
        /// lapse 15 minutes after issue. A missing or non-integer setting throws before any token
        /// is built.
        /// </summary>
        public string GenerateAccessToken(Member member)
        {
            //1. JwtSecurityTokenHandler 생성
            var tokenHandler = new JwtSecurityTokenHandler();
            //2. application.json의 jwt 속성에서 secret 속성을 가져옴. 만약 secret 속성이 없을 경우, 예외 발생.
            var key = Encoding.UTF8.GetBytes(new SetupService().GetConfig("jwt:secret")
                                            ?? throw new Exception("JWT Secret doesn't exist."));
            //3. application.json의 jwt 속성에서 accessExpiration 속성을 가져옴. 만약 accessExpiration 속성이 없을 경우, 예외 발생.
            int expiryMinutes = int.Parse(new SetupService().GetConfig("jwt:accessExpiration")
                                         ?? throw new Exception("JWT Access Token Expiration Time doesn't exist."));
            //4. SecurityToken Descriptor 생성.
            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new System.Security.Claims.ClaimsIdentity(IdentityService.Verified(member)),
                Expires = DateTime.UtcNow.AddMinutes(expiryMinutes),
                SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(key), SecurityAlgorithms.HmacSha256Signature)
            };
            //5. SecurityToken Descriptor로부터 Token 생성
            var token = tokenHandler.CreateToken(tokenDescriptor);
            //6. 토큰 문자열을 반환
            return tokenHandler.WriteToken(token);
        }

        /// <summary>
        /// The 64 random bytes become an 88-character Base64 string that carries no member data and
        /// has meaning only through the row SaveRefreshToken writes.
        /// </summary>
        public string GenerateRefreshToken()
        {
            //1. 바이트 배열 생성(64)
            var randomNumber = new byte[64];
            //2. Crytopgraphic 지원 난수 생성기
            using var rng = RandomNumberGenerator.Create();
            //3. 바이트 배열에 난수 생성
            rng.GetBytes(randomNumber);
            //4. Base64사이즈로 바이트 배열 변환 후 문자열로 반환
            return Convert.ToBase64String(randomNumber);
        }

        /// <summary>
        /// Only the signature and, by library default, the lifetime are checked, with zero clock
        /// skew so a token is rejected the moment it expires; issuer and audience are ignored. A
        /// bad or expired token makes ValidateToken throw, so callers get an exception in that case
        /// rather than false.
        /// </summary>
        public bool ValidateAccessToken(string accessToken)
        {
            //1. JwtSecurityTokenHandler 생성
            var tokenHandler = new JwtSecurityTokenHandler();
            //2. application.json의 jwt 속성에서 secret 속성을 가져옴. 만약 secret 속성이 없을 경우, 예외 발생.
            var key = Encoding.UTF8.GetBytes(new SetupService().GetConfig("jwt:secret")
                                         ?? throw new Exception("JWT Secret doesn't exist."));
            //3. 검증
            tokenHandler.ValidateToken(accessToken, new TokenValidationParameters
            {
                ValidateIssuerSigningKey = true,
                IssuerSigningKey = new SymmetricSecurityKey(key),
                ValidateIssuer = false,
                ValidateAudience = false,
                ClockSkew = TimeSpan.Zero
            }, out var validatedToken);
            //4. 검증된 토큰이 JWT인지 여부를 반환
            return validatedToken is JwtSecurityToken;
        }

        public async Task<bool> ValidateRefreshToken(string refreshToken)
        {
            if (string.IsNullOrEmpty(refreshToken))
            {
                return false;
            }
            
            var dbRefreshToken = await new RefreshTokenRepository().FindByTokenAsync(refreshToken);
            
            // A stored token without an expiry counts as invalid; otherwise it is valid strictly
            // until its UTC expiry.
            if (dbRefreshToken == null || dbRefreshToken.Expires == null)
            {
                return false;
            }
            
            return dbRefreshToken.Expires > DateTime.UtcNow;
        }

        public async Task SaveRefreshToken(int memberID, string refreshToken)
        {
            // The expiry is computed at this moment from jwt:refreshExpiration.
            await new RefreshTokenRepository().CreateOrUpdateAsync(memberID, refreshToken, GetRefreshTokenExpiration());
        }

        public Member? GetMemberFromAccessToken(string accessToken)
        {
            var tokenHandler = new JwtSecurityTokenHandler();
            var secretKey = new SetupService().GetConfig("jwt:secret");

            // Unlike the other methods, a missing or blank secret gives null here instead of an
            // exception.
            if (string.IsNullOrWhiteSpace(secretKey))
            {
                return null;
            }

            var key = Encoding.UTF8.GetBytes(secretKey);

            try
            {
                var tokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKey = new SymmetricSecurityKey(key),
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    ClockSkew = TimeSpan.Zero
                };

                var principal = tokenHandler.ValidateToken(accessToken, tokenValidationParameters, out _);

                // With no NameIdentifier claim, Last throws and the catch returns null; with
                // several, the last one is used, and a non-integer value also ends in null.
                var memberIDClaim = principal.Claims.Where(claim => claim.Type == System.Security.Claims.ClaimTypes.NameIdentifier);
                if (memberIDClaim != null && int.TryParse(memberIDClaim.Last().Value, out int memberID))
                {
                    // The async lookup is waited on synchronously, and it yields null for an
                    // unverified member as well as a missing one.
                    return new MemberRepository().FindMemberByID(memberID).GetAwaiter().GetResult();
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        public async Task<Member?> GetMemberFromRefreshToken(string refreshToken)
        {
            var dbRefreshToken = await new RefreshTokenRepository().FindByTokenAsync(refreshToken);
            // Only the token's existence and member link are checked here, not its expiry.
            if (dbRefreshToken == null || dbRefreshToken.MemberID == null)
            {
                return null;
            }
            
            return await new MemberRepository().FindMemberByID((int)dbRefreshToken.MemberID);
        }
        
        public DateTime GetAccessTokenExpiration()
        {
            // Recomputed from the current UTC time on each call, so the cookie expiry falls within
            // moments of the expiry written into the token.
            return DateTime.UtcNow.AddMinutes(int.Parse(new SetupService().GetConfig("jwt:accessExpiration")
                                                        ?? throw new Exception("JWT Access Token Expiration Time doesn't exist.")));
        }
        
        public DateTime GetRefreshTokenExpiration()
        {
            return DateTime.UtcNow.AddMinutes(int.Parse(new SetupService().GetConfig("jwt:refreshExpiration")
                                                        ?? throw new Exception("JWT Refresh Token Expiration Time doesn't exist.")));
        }
        
        public string SetAccessTokenAndCookie(Member member)
        {
            string accessToken = GenerateAccessToken(member);
            
            var options = new CookieOptions
            {
                HttpOnly = true,
                SameSite = SameSiteMode.Strict,
                Secure = true,
                Expires = GetAccessTokenExpiration(),
                Path = "/"
            };
            // Outside a request HttpContext is null and no cookie is written, but the token is
            // still returned.
            HttpContextGetter.HttpContext?.Response.Cookies.Append(TokenType.AccessToken, accessToken, options);
            return accessToken;
        }
        
        public async Task<string> SetRefreshTokenAndCookieAsync(Member member)
        {
            string refreshToken = GenerateRefreshToken();
            
            var options = new CookieOptions
            {
                HttpOnly = true,
                SameSite = SameSiteMode.Strict,
                Secure = true,
                Expires = GetRefreshTokenExpiration(),
                Path = "/"
            };
            // The cookie is added before the database write; without an HTTP context no cookie is
            // set, yet the token is still saved and returned.
            HttpContextGetter.HttpContext?.Response.Cookies.Append(TokenType.RefreshToken, refreshToken, options);
            await SaveRefreshToken(member.ID, refreshToken);
            return refreshToken;
        }
    }
}
