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
            
            return await context.Members.AnyAsync(m => m.ID == id);
        }
        
        public async Task<bool> IsExistEmail(string email)
        {
            using var context = ContextFactory.Create;
            
            return await context.Members.AnyAsync(m => m.Email == email);
        }
        
        public async Task<bool> IsExistNickname(string name)
        {
            using var context = ContextFactory.Create;
            
            return await context.Members.AnyAsync(m => m.Nickname == name);
        }

        public async Task<Member?> FindMemberByID(int id)
        {
            using var context = ContextFactory.Create;
            var member = await context.Members.FirstOrDefaultAsync(m => m.ID == id);

            if (member is null || !member.Verify)
            {
                return null;
            }

            return member;
        }

        public async Task<Member?> FindNonMemberByEmail(string email)
        {
            using var context = ContextFactory.Create;
            
            if (await context.Members.FirstOrDefaultAsync(m => m.Email == email) is not Member member)
            {
                return null;
            }
            
            return member;
        }

        public async Task<Member?> FindMemberByEmail(string email)
        {
            using var context = ContextFactory.Create;
            
            if (await context.Members.FirstOrDefaultAsync(m => m.Email == email) is not Member member ||
                !member.Verify)
            {
                return null;
            }
            
            return member;
        }
    }
}
