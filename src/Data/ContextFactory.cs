using belmerel.Constants;
using belmerel.Models.Account;
using Microsoft.EntityFrameworkCore;

namespace belmerel.Data;

public static class ContextFactory
{
    public static DbContextOptions<DefaultDbContext> Options(string connectionString) =>
        new DbContextOptionsBuilder<DefaultDbContext>().UseSqlite(connectionString).Options;

    /// <summary>A new context on the application's database.</summary>
    public static DefaultDbContext Create =>
        new(Options(global::Program.Configuration.GetConnectionString("DefaultConnection")!));

    /// <summary>
    /// The token's row when it is still usable (or, with consumed, whatever its state); remaining
    /// counts the rows that hold this token at all.
    /// </summary>
    public static Task<EmailVerifyToken?> FindAsync(this DefaultDbContext context, out int remaining, string token,
        VerificationType type, bool consumed = false)
    {
        var rows = context.EmailVerifyToken.Where(t => t.Token == token && t.Type == type);
        remaining = rows.Count();
        return rows.FirstOrDefaultAsync(t => consumed || (!t.IsVerified && t.Expiration > DateTime.Now));
    }
}
