/*
 * Looks up Member rows, each call using its own short-lived context. The existence checks ignore
 * email verification, and so does FindNonMemberByEmail. FindMemberByID and FindMemberByEmail treat
 * a member whose email is not yet verified like a missing one and return null.
 */
using Microsoft.EntityFrameworkCore;
using belmerel.Data;
using belmerel.Models.Account;
using belmerel.Constants;

namespace belmerel.Repository
{
    public class MemberRepository : IMemberRepository
    {
        public async Task<bool> IsExistID(int id)
        {
            using var context = ContextFactory.Create;
            
            return await context.Member.AnyAsync(m => m.ID == id);
        }
        
        public async Task<bool> IsExistEmail(string email)
        {
            using var context = ContextFactory.Create;
            
            return await context.Member.AnyAsync(m => m.Email == email);
        }
        
        public async Task<bool> IsExistNickname(string name)
        {
            using var context = ContextFactory.Create;
            
            // The nickname check compares against the Name column.
            return await context.Member.AnyAsync(m => m.Name == name);
        }

        public async Task<Member?> FindMemberByID(int id)
        {
            using var context = ContextFactory.Create;
            var member = await context.Member.FirstOrDefaultAsync(m => m.ID == id);

            // An unverified account yields null here, so the token lookups in JwtAuthService
            // cannot resolve it to a member.
            if (member is null || !member.IsEmailVerified)
            {
                return null;
            }

            return member;
        }

        public async Task<Member?> FindNonMemberByEmail(string email)
        {
            using var context = ContextFactory.Create;
            
            // Returns the first row with this email whether or not it has been verified.
            if (await context.Member.FirstOrDefaultAsync(m => m.Email == email) is not Member member)
            {
                return null;
            }
            
            return member;
        }

        public async Task<Member?> FindMemberByEmail(string email)
        {
            using var context = ContextFactory.Create;
            
            if (await context.Member.FirstOrDefaultAsync(m => m.Email == email) is not Member member ||
                !member.IsEmailVerified)
            {
                return null;
            }
            
            return member;
        }
    }
}
