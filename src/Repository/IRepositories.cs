/*
 * Declares the data-access contracts the services depend on. They cover settings by key, e-mail
 * verification codes and tokens, member lookups, a key-value cache with expiry in minutes, refresh
 * tokens and forums.
 */
using belmerel.Constants;
using belmerel.Models;
using belmerel.Models.Account;
using belmerel.Models.Contents;

namespace belmerel.Repository
{
    public interface IConfigRepository
    {
        Config? GetByKey(string key);
        /// <summary>
        /// Returns the settings as key-value pairs; ApplicationService.ConfigAsync removes the keys
        /// starting with "jwt:" or "smtp:" before answering.
        /// </summary>
        Dictionary<string, string> GetAll();
        void Add(Config config);
        void Update(Config config);
        void Replace(Config config);
        void DeleteByID(int id);
        void DeleteByKey(string key);
    }

    public interface IEmailVerifyNumberRepository
    {
        /// <summary>
        /// UserService generates a Registration code here and mails it; VerificationAsync later
        /// checks it through the mail service.
        /// </summary>
        Task<string> GenerateCodeAsync(string email, VerificationType type);
        Task<bool> ValidateCodeAsync(string email, string code, VerificationType type);
        Task CleanupExpiredCodesAsync();
    }

    public interface IEmailVerifyTokenRepository
    {
        /// <summary>
        /// HyperLinkFactory escapes the returned token before placing it in a URL path, and
        /// UserService unescapes it before validating.
        /// </summary>
        Task<string> GenerateTokenAsync(string email, VerificationType type, AdditionalData? additional = null);
        Task<EmailVerifyToken?> ValidateTokenAsync(string token, VerificationType type);
        Task CleanupExpiredTokensAsync();
    }

    public interface IMemberRepository
    {
        /// <summary>
        /// RegisterAsync calls IsExistEmail and IsExistNickname before it creates a Member.
        /// </summary>
        Task<bool> IsExistID(int id);
        Task<bool> IsExistEmail(string email);
        Task<bool> IsExistNickname(string name);
        Task<Member?> FindMemberByID(int id);
        Task<Member?> FindNonMemberByEmail(string email);
        Task<Member?> FindMemberByEmail(string email);
    }

    public interface IRedisRepository
    {
        /// <summary>
        /// Both Set methods expire the entry after 10 minutes unless the caller passes another
        /// value.
        /// </summary>
        Task SetStringAsync(string key, string value, int expirationMinutes = 10);
        Task<string?> GetStringAsync(string key);
        Task SetObjectAsync<T>(string key, T value, int expirationMinutes = 10);
        Task<T?> GetObjectAsync<T>(string key);
        Task<bool> DeleteAsync(string key);
        Task<bool> ExistsAsync(string key);
        Task ClearAllAsync();
    }

    public interface IRefreshTokenRepository
    {
        Task<RefreshToken?> FindByTokenAsync(string token);
        /// <summary>
        /// The implementation keeps a single row per member and overwrites it on each call.
        /// </summary>
        Task CreateOrUpdateAsync(int memberID, string token, DateTime expires);
    }

    public interface IForumRepository
    {
        Task AddOrUpdateAsync(Forum forum);
    }
}
