/*
 * Serves the signed-in member's own account actions over a bearer-token JSON API: an email
 * existence check, nickname, email and password changes, withdrawal, and a paged view of the
 * member's login history. Each changing action finds the caller through userManager from the
 * current HttpContext user and updates the Identity user first. Only when that update succeeds
 * does it copy the change onto the Member row in Program.database, whose key is the Identity Id
 * parsed as an int. Notification mail is sent last, after SaveChanges. Every response wraps its
 * payload in ResultDto, and Fail results go back as 400.
 */
using belmerel.DTOs.Request;
using belmerel.DTOs.Response;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Authorization;
using belmerel.Models.Database;
using Microsoft.EntityFrameworkCore;

namespace belmerel.Controllers.API;

[ApiController]
[Route("api/[controller]")]
[Authorize(AuthenticationSchemes = "Bearer")]
public partial class AccountController : ControllerBase {

    [HttpGet("Info/{email}")]
    public async Task<ActionResult<ResultDto>> Info(
        [FromRoute] string email)
    {

        // is_email_valid is true when any Identity user already has exactly this email, so an
        // unused address yields false.
        return Ok(ResultDto.Success(new { 
            is_email_valid = Program.database.Users.Any(m => m.Email == email)
        }));
    }

    [HttpPost("change-nickname")]
    public async Task<ActionResult<ResultDto>> ChangeNickname(
        [FromBody] ChangeNicknameDto request)
    {
        if (request.nickname == null)
            return BadRequest(ResultDto.Fail("닉네임을 정확하게 입력해주세요."));

        var user = await userManager.GetUserAsync(contextAccessor.HttpContext.User);
        if (user == null) return BadRequest(ResultDto.Fail("유저를 찾을 수 없습니다."));
        // The uniqueness check is skipped when the nickname is unchanged, so resubmitting the
        // current name still succeeds and writes a new log entry.
        if (request.nickname != user.Name && await memberRepository.IsExistNickname(request.nickname))
            return BadRequest(ResultDto.Fail("이미 사용중인 닉네임입니다."));

        // The old name is captured before the assignment so the log can record both values; a null
        // old name is logged as an empty string.
        var before = user.Name;
        user.Name = request.nickname;
        
        var results = await userManager.UpdateAsync(user);
        if (!results.Succeeded)
            return BadRequest(ResultDto.Fail("닉네임을 변경에 실패하였습니다."));

        // The Member row shares its key with the Identity user, so int.Parse needs a numeric Id
        // and the null-forgiving Find assumes the row exists; the Member update and the log entry
        // are stored by the same SaveChanges.
        var member = Program.database.Member.Find(int.Parse(user.Id))!;
        member.Name = request.nickname;
        member.LastNameChangedAt = DateTime.Now;
        Program.database.NameChangeLog.Add(new Models.Log.NameChangeLog {
            MemberID = member.ID, BeforeName = before ?? string.Empty, AfterName = request.nickname, CreatedAt = DateTime.Now });
        Program.database.SaveChanges();

        return Ok(ResultDto.Success(new { }));
    }

    [HttpPost("change-email")]
    public async Task<ActionResult<ResultDto>> ChangeEmail(
        [FromBody] ChangeEmailDto request)
    {
        // The only format rule is that the address contains an '@'.
        if (request.email == null || !request.email.Contains('@'))
            return BadRequest(ResultDto.Fail("이메일을 정확하게 입력해주세요."));

        if (request.password == null)
            return BadRequest(ResultDto.Fail("보유중인 비밀번호를 입력해주세요."));

        var actor = await userManager.GetUserAsync(contextAccessor.HttpContext.User);
        if (actor == null) 
            return BadRequest(ResultDto.Fail("유저를 찾을 수 없습니다."));

        // The current password is required even for an authenticated caller, so a bearer token
        // alone is not enough to change where account mail goes.
        var verify = await userManager.CheckPasswordAsync(actor, request.password);
        if (!verify)
            return BadRequest(ResultDto.Fail("보유중인 비밀번호가 맞지 않습니다."));

        // Any existing match blocks the change, including the caller's own current address,
        // because the query does not exclude the caller.
        if (Program.database.Users.Any(m => m.Email == request.email)) 
            return BadRequest(ResultDto.Fail("다른 사용자가 사용중인 이메일입니다."));

        actor.Email = request.email;
        
        var results = await userManager.UpdateAsync(actor);
        if (!results.Succeeded)
            return BadRequest(ResultDto.Fail("이메일을 변경에 실패하였습니다."));

        var member = Program.database.Member.Find(int.Parse(actor.Id))!;
        member.Email = request.email;
        Program.database.SaveChanges();
        // Runs after SaveChanges, so the mail service receives the Member with the new email
        // already stored.
        await mailService.SendChangedEmailAsync(member);

        return Ok(ResultDto.Success(new { }));
    }

    [HttpPost("change-password")]
    public async Task<ActionResult<ResultDto>> ChangePassword(
        [FromBody] ChangePasswordDto request)
    {
        if (request.currentPassword == null)
            return BadRequest(ResultDto.Fail("보유중인 비밀번호를 입력해주세요."));

        if (request.newPassword == null)
            return BadRequest(ResultDto.Fail("변경할 비밀번호를 입력해주세요."));

        var actor = await userManager.GetUserAsync(contextAccessor.HttpContext.User);
        if (actor == null)
            return BadRequest(ResultDto.Fail("유저를 찾을 수 없습니다."));

        var verify = await userManager.CheckPasswordAsync(actor, request.currentPassword);
        if (!verify)
            return BadRequest(ResultDto.Fail("보유중인 비밀번호가 맞지 않습니다."));

        // ChangePasswordAsync checks the current password again itself; the earlier
        // CheckPasswordAsync gives a wrong password its own message before any new-password rules
        // are applied.
        var results = await userManager.ChangePasswordAsync(actor, request.currentPassword, request.newPassword);
        if (!results.Succeeded)
            return BadRequest(ResultDto.Fail("비밀번호를 변경에 실패하였습니다."));

        await mailService.SendChangedPasswordEmailAsync(Program.database.Member.Find(int.Parse(actor.Id))!);

        return Ok(ResultDto.Success(new { }));
    }
    
    [HttpPost("withdraw")]
    public async Task<ActionResult<ResultDto>> Withdraw()
    {
        var user = await userManager.GetUserAsync(contextAccessor.HttpContext.User);
        if (user == null) return BadRequest(ResultDto.Fail("유저를 찾을 수 없습니다."));

        // The Identity user is deleted first; the Member row is kept and only flagged as withdrawn
        // with a deletion time, not removed.
        var result = await userManager.DeleteAsync(user);
        if (!result.Succeeded) return BadRequest(ResultDto.Fail("회원 탈퇴에 실패하였습니다."));

        var member = Program.database.Member.Find(int.Parse(user.Id))!;
        member.IsWithdraw = true;
        member.DeletedAt = DateTime.Now;
        Program.database.SaveChanges();
        await mailService.SendWithdrawEmailAsync(member);

        return Ok(ResultDto.Success(new { }));
    }

    [HttpGet("login-log")]
    public async Task<ActionResult<ResultDto>> LoginLog(
        [FromQuery] int page = 1, [FromQuery] string type = "today")
    {
        var user = await userManager.GetUserAsync(contextAccessor.HttpContext.User);
        if (user == null) 
            return BadRequest(ResultDto.Fail("사용자를 찾을 수 없습니다."));

        // Limits the log to the caller by comparing the numeric MemberID, as a string, with the
        // Identity Id.
        var query = Program.database.LoginLog.Where(login => login.MemberID.ToString() == user.Id).AsQueryable();

        // An unrecognised type matches no case and adds no date filter, so the caller's whole
        // history is paged.
        switch (type) {
            case "today": 
                query = query.Where(login => login.CreatedAt.Date == DateTime.Now.Date); 
                break;
            case "yesterday":
                query = query.Where(login => login.CreatedAt.Date == DateTime.Now.Date.AddDays(-1));
                break;
            case "current-week":
                DayOfWeek firstDayOfWeek = DayOfWeek.Monday;

                // C# % keeps the sign of the left operand, and subtracting 7 keeps it from going
                // positive, so the offset runs 0 to -6 back to Monday: Wednesday (3) gives
                // (1-3-7)%7 = -2, Sunday (0) gives -6, Monday gives 0.
                DateTime currentWeekStart = DateTime.Now.Date.AddDays((firstDayOfWeek - DateTime.Now.DayOfWeek - 7) % 7);
                DateTime currentWeekEnd = currentWeekStart.AddDays(7);

                query = query.Where(login => login.CreatedAt.Date >= currentWeekStart && login.CreatedAt.Date < currentWeekEnd);
                break;
            case "last-week":
                DayOfWeek firstDayOfLastWeek = DayOfWeek.Monday;

                // Same Monday offset minus another 7 days; on Wednesday that is -9, the Monday
                // before last, and the range ends at this week's Monday.
                DateTime lastWeekStart = DateTime.Now.Date.AddDays((firstDayOfLastWeek - DateTime.Now.DayOfWeek - 7) % 7 - 7);
                DateTime lastWeekEnd = lastWeekStart.AddDays(7);

                query = query.Where(login => login.CreatedAt.Date >= lastWeekStart && login.CreatedAt.Date < lastWeekEnd);
                break;
            case "current-month":
                DateTime currentDate = DateTime.Now;
                // Half-open range: on 15 March it covers 1 March up to but not including 1 April.
                DateTime currentMonthStart = new DateTime(currentDate.Year, currentDate.Month, 1);
                DateTime currentMonthEnd = currentMonthStart.AddMonths(1);
                
                query = query.Where(login => login.CreatedAt.Date >= currentMonthStart && login.CreatedAt.Date < currentMonthEnd);
                break;
            case "last-month":
                DateTime lastMonthDate = DateTime.Now;
                // Starting from day 1 means AddMonths never clamps a day; in January it rolls back
                // to 1 December of the previous year.
                DateTime lastMonthStart = new DateTime(lastMonthDate.Year, lastMonthDate.Month, 1).AddMonths(-1);
                DateTime lastMonthEnd = lastMonthStart.AddMonths(1);

                query = query.Where(login => login.CreatedAt.Date >= lastMonthStart && login.CreatedAt.Date < lastMonthEnd);
                break;
        }

        // Newest first by ID, ten rows a page, with page taken straight from the query string.
        var logs = await PaginatedList<Models.Log.LoginLog>.CreateAsync(
            query.OrderByDescending(login => login.ID), page, 10);

        return Ok(ResultDto.Success(logs));
    }
}
