/*
 * Stores refresh tokens in the database, one row per member, and each call opens and disposes its
 * own context from ContextFactory. A lookup matches the exact token string. A save finds the
 * member's row or adds a new one, then overwrites token, expiry and creation time and commits them
 * in one SaveChanges.
 */
using belmerel.Data;
using belmerel.Models.Account;
using Microsoft.EntityFrameworkCore;

namespace belmerel.Repository
{
    public class RefreshTokenRepository : IRefreshTokenRepository
    {
        public async Task<RefreshToken?> FindByTokenAsync(string token)
        {
            using var context = ContextFactory.Create;

            return await context.RefreshToken.FirstOrDefaultAsync(t => t.Token == token);
        }

        /// <summary>A member holds one refresh token: a new one replaces the old.</summary>
        public async Task CreateOrUpdateAsync(int memberID, string token, DateTime expires)
        {
            using var context = ContextFactory.Create;

            var refreshToken = await context.RefreshToken.FirstOrDefaultAsync(t => t.MemberID == memberID);
            if (refreshToken is null)
            {
                refreshToken = new RefreshToken { MemberID = memberID };
                context.RefreshToken.Add(refreshToken);
            }
            refreshToken.Token = token;
            refreshToken.Expires = expires;
            // CreatedAt is reset on every save, so it records when the current token was issued,
            // not when the row first appeared.
            refreshToken.CreatedAt = DateTime.UtcNow;
            await context.SaveChangesAsync();
        }
    }
}
