/*
 * Declares the service contracts behind the API and admin pages. They cover account registration,
 * verification, login and password reset; access-token checks and refresh; public site data; setup
 * configuration; templated mail and verification; and JWT issuing and validation. The user, token
 * and application operations report their outcome as a ResultDto. TokenService and UserService
 * build on IJwtAuthService, and UserService also builds on IMailService.
 */
using belmerel.Constants;
using belmerel.DTOs.Request;
using belmerel.DTOs.Response;
using belmerel.Models.Account;

namespace belmerel.Services.IServices
{
    public interface IUserService
    {
        /// <summary>
        /// UserService stores ip as the new member's SignupIP.
        /// </summary>
        Task<ResultDto> RegisterAsync(RegisterDto request, string ip);
        Task<ResultDto> RegistrationAsync(string email);
        /// <summary>
        /// userId is the Identity user's id, which UserService keeps equal to the Member's integer
        /// ID.
        /// </summary>
        Task<ResultDto> VerificationAsync(int userId, string code, string ip);
        Task<ResultDto> ResendVerifyAsync(int userId);
        /// <summary>
        /// The token comes from the mailed link and may still be percent-encoded; UserService
        /// unescapes it before looking it up.
        /// </summary>
        Task<ResultDto> VerifyEmailAsync(string token);
        Task<ResultDto> LoginAsync(LoginDto request);
        Task<ResultDto> ForgotPasswordAsync(string email);
        Task<ResultDto> ResetPasswordAsync(ResetPasswordDto request);
    }

    public interface ITokenService
    {
        /// <summary>
        /// TokenService reads the token from the access-token cookie or a Bearer header and answers
        /// 401 when it is missing or invalid.
        /// </summary>
        ResultDto VerifyAccessToken(HttpContext context);
        Task<ResultDto> TokenRefreshAsync(HttpContext context);
    }

    public interface IApplicationService
    {
        Task<ResultDto> ConfigAsync();
        Task<ResultDto> DocumentAsync(string code);
        Task<ResultDto> FaqCategoriesAsync();
        Task<ResultDto> FaqAsync(string code, string? search);
        Task<ResultDto> PopupAsync();
        Task<ResultDto> BannerAsync(string code);
    }
}

namespace belmerel.Services
{
    public interface ISetupService
    {
        Task LoadSetupAsync();
        string? GetConfig(string key);
        Task RefreshConfigAsync();
    }

    public interface IMailService
    {
        /// <summary>
        /// member is optional, so a mail can go to an address that has no Member.
        /// </summary>
        Task SendTemplatedEmailAsync(string toAddress, TemplateKey templateKey, Placeholders placeholder, Member? member = null);
        Task SendEmailAsync(SendData sendData);
        Task<EmailVerifyToken?> VerifyTokenAsync(string token, VerificationType type);
        Task<bool> VerifyCodeAsync(string email, string code, VerificationType type);
        Task SendRegisterEmailAsync(Member member);
        Task SendRegistrationEmailAsync(Member member);
        Task SendForgotPasswordEmailAsync(Member member);
        Task SendChangedPasswordEmailAsync(Member member);
        Task SendWithdrawEmailAsync(Member member);
        Task SendEmailVerifyAsync(string email, Member member, AdditionalData? additional = null);
        Task SendChangedEmailAsync(Member member);
    }

    public interface IJwtAuthService
    {
        string GenerateAccessToken(Member member);
        string GenerateRefreshToken();
        bool ValidateAccessToken(string accessToken);
        Task<bool> ValidateRefreshToken(string refreshToken);
        Task SaveRefreshToken(int memberID, string refreshToken);
        Member? GetMemberFromAccessToken(string accessToken);
        Task<Member?> GetMemberFromRefreshToken(string refreshToken);
        DateTime GetAccessTokenExpiration();
        DateTime GetRefreshTokenExpiration();
        /// <summary>
        /// Both Set methods return the issued token string; LoginAsync and TokenRefreshAsync place
        /// these strings in the response body.
        /// </summary>
        string SetAccessTokenAndCookie(Member member);
        Task<string> SetRefreshTokenAndCookieAsync(Member member);
    }
}
