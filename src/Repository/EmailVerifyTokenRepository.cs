/*
 * Creates and redeems email verification tokens, each stored as an EmailVerifyToken row along with
 * a six-digit code from EmailVerifyNumberRepository. Generating a token therefore also writes a
 * code row in a separate context. Redemption looks the token up by value and type through the
 * context's FindAsync and flags a first hit as verified. Cleanup removes verified and expired
 * rows.
 */
using System.Security.Cryptography;
using System.Text;
using belmerel.Data;
using belmerel.Models.Account;
using belmerel.Constants;
using belmerel.Services;
using Microsoft.EntityFrameworkCore;

namespace belmerel.Repository
{
    public class EmailVerifyTokenRepository : IEmailVerifyTokenRepository
    {
        public async Task<string> GenerateTokenAsync(string email, VerificationType type, AdditionalData? additional = null)
        {
            using var context = ContextFactory.Create;

            List<byte> digest = new ();
            if (additional is not null)
            {
                // Each value of the optional additional data is appended as ASCII text followed by
                // the literal <separator>, and a null value contributes only the separator.
                foreach (string key in additional)
                {
                    digest.AddRange(Encoding.ASCII.GetBytes((additional[key] ?? string.Empty) + "<separator>"));
                }
            }
            
            string guid = Guid.NewGuid().ToString();
            // The random GUID, encoded as UTF-16, makes every digest distinct even with no
            // additional data; SHA-256 then yields 32 bytes, which Base64 turns into a
            // 44-character token.
            digest.AddRange(Encoding.Unicode.GetBytes(guid));

            string token = Convert.ToBase64String(SHA256.HashData(digest.ToArray()));
            string code = await new EmailVerifyNumberRepository().GenerateCodeAsync(email, type);
            
            var emailToken = new EmailVerifyToken
            {
                IsVerified = false,
                Expiration = DateTime.Now.AddMinutes(double.Parse(new SetupService().GetConfig("jwt:idpwdExpiration")
                            ?? throw new BaseException(nameof(Services), nameof(GenerateTokenAsync),
                                    "Identification & Password Expire time doesn't exist.", 500))),
                CreatedAt = DateTime.Now,
                Email = email,
                Token = token,
                Code = code,
                Additional = additional?.ToJsonAnonymous(),
                Type = type
            };
            
            context.EmailVerifyToken.Add(emailToken);
            await context.SaveChangesAsync();
            
            return token;
        }
        
        public async Task<EmailVerifyToken?> ValidateTokenAsync(string token, VerificationType type)
        {
            using var context = ContextFactory.Create;

            var emailToken = await context.FindAsync(out int remaining, token, type);

            if (emailToken != null)
            {
                emailToken.IsVerified = true;
                await context.SaveChangesAsync();

                return emailToken;
            }

            // When remaining is 1 the miss is final; otherwise FindAsync runs again with an extra
            // true argument, and its result is returned without being marked verified.
            if (remaining == 1) return null;

            emailToken = await context.FindAsync(out _, token, type, true);

            if (emailToken != null)
            {
                return emailToken;
            }

            return null;
        }
        
        public async Task CleanupExpiredTokensAsync()
        {
            using var context = ContextFactory.Create;
            
            var expiredTokens = await context.EmailVerifyToken.Where(t => t.IsVerified ||
                                                                                        t.Expiration < DateTime.Now)
                                                             .ToArrayAsync();
            
            context.EmailVerifyToken.RemoveRange(expiredTokens);
            await context.SaveChangesAsync();
        }
    }
}
