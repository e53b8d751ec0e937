/*
 * Issues and checks six-digit email verification codes stored as EmailVerifyNumber rows. A code
 * stays valid until its configured expiry and is matched by email, code and verification type. A
 * successful match flags it verified, which makes it single-use and also marks it for removal by
 * the cleanup pass.
 */
using System.Security.Cryptography;
using belmerel.Data;
using belmerel.Models.Account;
using belmerel.Constants;
using belmerel.Services;
using Microsoft.EntityFrameworkCore;

namespace belmerel.Repository
{
    public class EmailVerifyNumberRepository : IEmailVerifyNumberRepository
    {
        public async Task<string> GenerateCodeAsync(string email, VerificationType type)
        {
            using var context = ContextFactory.Create;

            //* 랜덤값 생성 (Cryptographic 보안 강화)
            int randomCode;
            using (var rng = RandomNumberGenerator.Create())
            {
                var bytes = new byte[4];
                rng.GetBytes(bytes);
                // Four random bytes are read as an unsigned 32-bit value and reduced modulo
                // 1,000,000, giving 0 to 999999; for example 4,294,967,295 yields 967295.
                randomCode = (int)(BitConverter.ToUInt32(bytes, 0) % 1000000); //* 숫자 범위 결정
            }
            string code = randomCode.ToString("D6"); //* 코드 6자리로 변환 (앞자리가 0인 번호도 6자리 유지)
            
            var emailNumber = new EmailVerifyNumber
            {
                IsVerified = false,
                Expiration = DateTime.Now.AddMinutes(double.Parse(new SetupService().GetConfig("jwt:idpwdExpiration")
                            ?? throw new BaseException(nameof(Services), nameof(GenerateCodeAsync),
                                    "Identification & Password Expire time doesn't exist.", 500))),
                CreatedAt = DateTime.Now,
                Email = email,
                Code = code,
                Type = type
            };
            
            context.EmailVerifyNumber.Add(emailNumber);
            await context.SaveChangesAsync();
            
            return code;
        }
        
        public async Task<bool> ValidateCodeAsync(string email, string code, VerificationType type)
        {
            using var context = ContextFactory.Create;

            // All five conditions must hold, so a used, expired or other-type code fails the same
            // way as a wrong one; comparing in local time matches how Expiration was written.
            var emailNumber = await context.EmailVerifyNumber.FirstOrDefaultAsync(t => t.Email == email &&
                                                                                    t.Code == code &&
                                                                                    t.IsVerified == false &&
                                                                                    t.Expiration > DateTime.Now &&
                                                                                    t.Type == type);
            if (emailNumber == null) return false;

            emailNumber.IsVerified = true;
            await context.SaveChangesAsync();

            return true;
        }
        
        public async Task CleanupExpiredCodesAsync()
        {
            using var context = ContextFactory.Create;
            
            // Verified rows are deleted as well as expired ones, so a code disappears at the first
            // cleanup after it is accepted.
            var expiredNumbers = await context.EmailVerifyNumber.Where(t => t.IsVerified ||
                                                                                        t.Expiration < DateTime.Now)
                                                             .ToArrayAsync();
            
            context.EmailVerifyNumber.RemoveRange(expiredNumbers);
            await context.SaveChangesAsync();
        }
    }
}
