/*
 * Implements the API's account flows over two stores kept in step: a Member row in the EF context
 * and an Identity user whose Id is the Member's ID as a string. Registration saves the Member
 * first to obtain its ID, then creates the Identity user, removes the Member if Identity rejects
 * the user, and mails a code. Verification by code or by mailed token sets both EmailConfirmed and
 * IsEmailVerified. Lookups start from the Identity user, then load the Member and copy Identity's
 * e-mail and name onto it. Login writes a LoginLog row for every attempt, successful or not.
 */
using belmerel.Constants;
using belmerel.Data;
using belmerel.DTOs.Request;
using belmerel.DTOs.Response;
using belmerel.Models.Account;
using belmerel.Models.Interfaces;
using belmerel.Models.Log;
using belmerel.Repository;
using belmerel.Services.IServices;
using Microsoft.AspNetCore.Identity;

namespace belmerel.Services;

/// <summary>
/// The API's accounts: a Member with an Identity user of the same id, whose e-mail and password
/// are the ones that count.
/// </summary>
public class UserService(UserManager<IUser> userManager, IMailService mailService, IJwtAuthService jwtAuthService,
    IMemberRepository memberRepository) : IUserService
{
    public async Task<ResultDto> RegisterAsync(RegisterDto request, string ip)
    {
        // Rejects an e-mail already used by either a Member or an Identity user.
        if (await memberRepository.IsExistEmail(request.Email) || await userManager.FindByEmailAsync(request.Email) != null)
            return ResultDto.Fail("이미 사용중인 이메일입니다.");
        if (await memberRepository.IsExistNickname(request.Nickname))
            return ResultDto.Fail("이미 사용중인 닉네임입니다.");

        using var context = ContextFactory.Create;
        var member = new Member
        {
            SID = Guid.NewGuid().ToString("N")[..20],
            Email = request.Email,
            Name = request.Nickname,
            FullName = string.Empty,
            FirstName = string.Empty,
            LastName = string.Empty,
            Password = string.Empty,
            SignupIP = ip,
        };
        context.Member.Add(member);
        // Saving first makes the database assign member.ID, which becomes the Identity user's Id.
        await context.SaveChangesAsync();

        var user = new IUser { Id = member.ID.ToString(), UserName = request.Email, Email = request.Email, Name = request.Nickname };
        var result = await userManager.CreateAsync(user, request.Password);
        if (!result.Succeeded)
        {
            // Removes the Member again so a rejected password or user name leaves no Member
            // without a user; Identity's error descriptions are joined with spaces into the
            // message.
            context.Member.Remove(member);
            await context.SaveChangesAsync();
            return ResultDto.Fail(string.Join(" ", result.Errors.Select(error => error.Description)));
        }
        // Copies Identity's hash into the still-tracked Member, so the same context saves it.
        member.Password = user.PasswordHash!;
        await context.SaveChangesAsync();

        // The code is mailed only after both records exist.
        await SendCodeAsync(member);
        return ResultDto.Success(new { id = member.ID });
    }

    public async Task<ResultDto> RegistrationAsync(string email)
    {
        var (_, member) = await FindAsync(email);
        if (member is null) return ResultDto.Fail("회원을 찾을 수 없습니다.");

        await mailService.SendRegistrationEmailAsync(member);
        return ResultDto.Success();
    }

    public async Task<ResultDto> VerificationAsync(int userId, string code, string ip)
    {
        var (user, member) = await FindAsync(userId);
        if (user is null || member is null) return ResultDto.Fail("회원을 찾을 수 없습니다.");
        // The code is checked against the Member's e-mail as copied from Identity, under the
        // Registration type.
        if (!await mailService.VerifyCodeAsync(member.Email, code, VerificationType.Registration))
            return ResultDto.Fail("인증번호가 올바르지 않습니다.");

        await VerifiedAsync(user);
        return ResultDto.Success(new { id = member.ID });
    }

    public async Task<ResultDto> ResendVerifyAsync(int userId)
    {
        var (_, member) = await FindAsync(userId);
        if (member is null) return ResultDto.Fail("회원을 찾을 수 없습니다.");

        await SendCodeAsync(member);
        return ResultDto.Success();
    }

    public async Task<ResultDto> VerifyEmailAsync(string token)
    {
        // The link token may be percent-encoded, so it is unescaped first. An unknown token and a
        // token whose e-mail has no user give the same failure.
        var row = await mailService.VerifyTokenAsync(Uri.UnescapeDataString(token), VerificationType.Registration);
        var user = row is null ? null : await userManager.FindByEmailAsync(row.Email);
        if (user is null) return ResultDto.Fail("유효하지 않은 토큰입니다.");

        await VerifiedAsync(user);
        return ResultDto.Success();
    }

    public async Task<ResultDto> LoginAsync(LoginDto request)
    {
        // HttpContext can be null outside a request; the IP and header fields of the log then stay
        // null.
        var http = HttpContextGetter.HttpContext;
        var log = new LoginLog
        {
            Account = request.Email,
            IpAddress = http is null ? null : Networks.GetRealIpAddress(http),
            UserAgent = http?.Request.Headers.UserAgent.ToString(),
            Referer = http?.Request.Headers.Referer.ToString(),
            Url = http?.Request.Path,
            CreatedAt = DateTime.Now,
        };
        var (user, member) = await FindAsync(request.Email);
        // MemberID is null for an unknown e-mail, yet the attempt is still logged under the
        // address typed in.
        log.MemberID = member?.ID;

        ResultDto response;
        // An unknown e-mail and a wrong password get the same message. The password is checked
        // before e-mail verification, so the verification message appears only with the right
        // password.
        if (user is null || member is null || !await userManager.CheckPasswordAsync(user, request.Password))
            response = ResultDto.Fail("이메일 또는 비밀번호가 올바르지 않습니다.");
        else if (!member.IsEmailVerified)
            response = ResultDto.Fail("이메일 인증이 필요합니다.");
        else
        {
            string accessToken = jwtAuthService.SetAccessTokenAndCookie(member);
            string refreshToken = await jwtAuthService.SetRefreshTokenAndCookieAsync(member);
            // The login time and count are kept on the Identity user, not on the Member.
            user.LastLoginDate = DateTime.Now;
            user.LoginCount++;
            await userManager.UpdateAsync(user);
            response = ResultDto.Success(new { accessToken, refreshToken, member = new { member.ID, member.Email, member.Name } });
        }

        // Success is read back from the result code, so the log matches the answer the caller
        // receives; Reason keeps the failure message.
        log.Success = response.head.Code == HeadDto.Status200OK;
        log.Reason = log.Success ? null : response.head.Message;
        using var context = ContextFactory.Create;
        context.LoginLog.Add(log);
        await context.SaveChangesAsync();
        return response;
    }

    public async Task<ResultDto> ForgotPasswordAsync(string email)
    {
        var (_, member) = await FindAsync(email);
        if (member is null) return ResultDto.Fail("회원을 찾을 수 없습니다.");

        await mailService.SendForgotPasswordEmailAsync(member);
        return ResultDto.Success();
    }

    public async Task<ResultDto> ResetPasswordAsync(ResetPasswordDto request)
    {
        if (string.IsNullOrEmpty(request.Token) || string.IsNullOrEmpty(request.Password))
            return ResultDto.Fail("토큰과 새 비밀번호를 입력해주세요.");

        var row = await mailService.VerifyTokenAsync(Uri.UnescapeDataString(request.Token), VerificationType.Registration);
        // The e-mail recorded with the mailed token chooses the account.
        var (user, member) = row is null ? (null, null) : await FindAsync(row.Email);
        if (user is null || member is null) return ResultDto.Fail("유효하지 않은 토큰입니다.");

        // A fresh Identity reset token is generated and spent at once, so the password is replaced
        // without asking for the old one.
        var result = await userManager.ResetPasswordAsync(user, await userManager.GeneratePasswordResetTokenAsync(user), request.Password);
        if (!result.Succeeded) return ResultDto.Fail(string.Join(" ", result.Errors.Select(error => error.Description)));

        // The notice is sent only after Identity accepts the new password.
        await mailService.SendChangedPasswordEmailAsync(member);
        return ResultDto.Success();
    }

    private async Task SendCodeAsync(Member member)
    {
        string code = await new EmailVerifyNumberRepository().GenerateCodeAsync(member.Email, VerificationType.Registration);
        await mailService.SendTemplatedEmailAsync(member.Email, TemplateKey.Register, Placeholders.RegisterEmailForm(member.Email, code), member);
    }

    /// <summary>Marks both the user's e-mail and the member as verified.</summary>
    private async Task VerifiedAsync(IUser user)
    {
        // The Identity user is updated through UserManager and the Member through a new context;
        // the Member is found by parsing the user's Id as an integer.
        user.EmailConfirmed = true;
        await userManager.UpdateAsync(user);

        using var context = ContextFactory.Create;
        var member = await context.Member.FindAsync(int.Parse(user.Id));
        member!.IsEmailVerified = true;
        member.EmailVerifiedAt = DateTime.Now;
        await context.SaveChangesAsync();
    }

    private async Task<(IUser?, Member?)> FindAsync(string email) => await WithMemberAsync(await userManager.FindByEmailAsync(email));

    private async Task<(IUser?, Member?)> FindAsync(int id) => await WithMemberAsync(await userManager.FindByIdAsync(id.ToString()));

    /// <summary>The user's member, carrying the user's current e-mail and name.</summary>
    private async Task<(IUser?, Member?)> WithMemberAsync(IUser? user)
    {
        // A user whose Id is not an integer has no Member, so (user, null) is returned.
        if (user is null || !int.TryParse(user.Id, out int id)) return (user, null);

        using var context = ContextFactory.Create;
        var member = await context.Member.FindAsync(id);
        if (member is null) return (user, null);
        // The context is disposed on return, so the copied e-mail and name travel only with the
        // returned object and are not saved. The name falls back to the Member's own when Identity
        // has none.
        member.Email = user.Email!;
        member.Name = user.Name ?? member.Name;
        return (user, member);
    }
}
