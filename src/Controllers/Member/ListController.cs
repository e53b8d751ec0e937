/*
 * Gives signed-in users a filtered, paged member list and forms to create, edit, approve and
 * delete members, keeping each member row in step with an ASP.NET Core Identity user that shares
 * its id. Create and Update check SID, e-mail and name for clashes, store optional photo and icon
 * images through Upload, hash the password into the member row and then call UserAsync. A failed
 * Identity step on create removes the member again. Deletes remove the member rows first and then
 * the matching Identity users. Each action opens its own context from ContextFactory.
 */
#pragma warning disable CS1998
using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using belmerel.Data;
using belmerel.Models.Database;

namespace belmerel.Controllers.Member;

[Authorize]
[Route("Member")]
public class ListController(UserManager<Models.Interfaces.IUser> userManager) : Controller
{
    [HttpGet("List/Error")]
    [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
    public IActionResult Error()
    {
        return View(new Models.ErrorViewModel
        {
            RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier
        });
    }

    /// <summary>
    /// Overrides the hook that runs before each action and leaves it empty.
    /// </summary>
    public override void OnActionExecuting(ActionExecutingContext context)
    {
       
    }

    /// <summary>
    /// The filters come from the query string; the sbyte flags default to 0 (any), 1 asks for true
    /// and -1 for false, and a null search or gender leaves that filter empty. search picks the
    /// field the keyword is looked for in (1 e-mail, 2 name, 3 full name, 4 phone); tab 1 lists
    /// the admins, 2 the denied, 3 the withdrawn; startAt and endAt bound the sign-up day.
    /// </summary>
    [HttpGet("List")]
    public async Task<IActionResult> Index([FromQuery] int page = 1, int perPage = 10,
        byte?       search     = null, string keyword = null,
        string      startAt    = null,
        string      endAt      = null,
        sbyte       tab        = 0,
        sbyte       isEmailVerified = 0,
        sbyte       isAuthCertified = 0,
        Constants.Gender?   gender = null)
    {
        using var context = ContextFactory.Create;
        // AsNoTracking suits the read-only listing; every filter below narrows this one query
        // before it runs.
        var query = context.Member.AsNoTracking();

        if (!string.IsNullOrEmpty(keyword))
        {
            // A search code outside 1 to 4 leaves the keyword unused; Contains becomes a substring
            // match in the database query.
            query = search switch
            {
                1 => query.Where(m => m.Email.Contains(keyword)),
                2 => query.Where(m => m.Name.Contains(keyword)),
                3 => query.Where(m => m.FullName.Contains(keyword)),
                4 => query.Where(m => m.Phone != null && m.Phone.Contains(keyword)),
                _ => query
            };
        }
        // Only the day of each bound counts: a start of day D keeps rows from midnight of D, and
        // an end of day D keeps rows before midnight of D+1, so the whole last day is included.
        if (DateTime.TryParse(startAt, out var start)) query = query.Where(m => m.CreatedAt >= start.Date);
        if (DateTime.TryParse(endAt, out var end)) query = query.Where(m => m.CreatedAt < end.Date.AddDays(1));
        // A tab other than 1 to 3 leaves the list unfiltered; the tabs cannot be combined.
        query = tab switch
        {
            1 => query.Where(m => m.IsAdmin),
            2 => query.Where(m => m.IsDenied),
            3 => query.Where(m => m.IsWithdraw),
            _ => query
        };
        // The sign of the flag picks the wanted value: 1 keeps verified members, -1 unverified
        // ones.
        if (isEmailVerified != 0) query = query.Where(m => m.IsEmailVerified == isEmailVerified > 0);
        if (isAuthCertified != 0) query = query.Where(m => m.IsAuthCertified == isAuthCertified > 0);
        if (gender != null) query = query.Where(m => m.Gender == gender);

        // Newest members come first by descending ID before the page of perPage rows is cut.
        return View(await PaginatedList<Models.Account.Member>.CreateAsync(query.OrderByDescending(m => m.ID), page, perPage));
    }

    [HttpGet("List/Write")]
    public IActionResult Write()
    {
        using var context = ContextFactory.Create;
        // The grade list feeds the grade choice on the form; ToList loads it before the context is
        // disposed.
        ViewBag.Grades = context.MemberGrade.ToList();
        return View();
    }

    [HttpPost("List/Create")]
    public async Task<IActionResult> Create([FromForm] Models.Account.Member request,
        IFormFile photo, IFormFile icon)
    {
        using var context = ContextFactory.Create;
        // The clash check runs before any file is stored, so a rejected member leaves no images
        // behind.
        if (await Duplicate(context, request) is string duplicate)
            return BadRequest(new { code = 400, message = duplicate });
        string? photoPath = null, iconPath = null;
        // Each image is uploaded only when sent; a null path from Upload for either one ends the
        // request with a 400.
        if (photo != null && (photoPath = await Upload(photo, "MemberPhoto")) == null
            || icon != null && (iconPath = await Upload(icon, "MemberIcon")) == null)
            return BadRequest(new { code = 400, message = "이미지를 저장하지 못했습니다." });

        // A missing SID becomes the first 20 of the 32 hex digits of a new GUID.
        request.SID ??= Guid.NewGuid().ToString("N")[..20];
        // Unset name parts are stored as empty strings rather than null.
        request.FullName ??= string.Empty;
        request.FirstName ??= string.Empty;
        request.LastName ??= string.Empty;
        // The plain password is kept aside because the member row only holds its hash, while
        // UserAsync needs the plain text to set the Identity password.
        string password = request.Password;
        // An empty password is stored as an empty string instead of a hash.
        request.Password = string.IsNullOrEmpty(request.Password) ? string.Empty : new PasswordHasher<object>().HashPassword(request, request.Password);
        request.Photo = photoPath;
        request.Icon = iconPath;

        context.Member.Add(request);
        // The member is saved before UserAsync so that its ID, which becomes the Identity user id,
        // is the stored one.
        await context.SaveChangesAsync();
        var result = await UserAsync(request, password);
        if (!result.Succeeded)
        {
            // When the Identity user cannot be created, the member row is deleted again, so no
            // member is left without its user; the Identity errors become the message.
            context.Member.Remove(request);
            await context.SaveChangesAsync();
            return BadRequest(new { code = 400, message = Describe(result) });
        }

        return Ok(new
        {
            code = 200,
            message = ""
        });
    }

    [HttpGet("List/{id}/Edit")]
    public async Task<IActionResult> Edit(int id)
    {
        using var context = ContextFactory.Create;
        var member = await context.Member.FindAsync(id);
        if (member == null) return NotFound();

        ViewBag.Grades = context.MemberGrade.ToList();
        return View(member);
    }

    [HttpPost("List/Update")]
    public async Task<IActionResult> Update([FromForm] Models.Account.Member request,
        IFormFile photo, IFormFile icon, [FromForm] bool IsPhotoRemove = false, bool IsIconRemove = false)
    {
        using var context = ContextFactory.Create;
        // The posted ID picks the row; Duplicate then skips this same ID, so a member may keep its
        // own SID, e-mail and name.
        var member = await context.Member.FindAsync(request.ID);
        if (member == null) return NotFound(new { code = 404, message = "회원을 찾을 수 없습니다." });
        if (await Duplicate(context, request) is string duplicate)
            return BadRequest(new { code = 400, message = duplicate });
        string? photoPath = null, iconPath = null;
        if (photo != null && (photoPath = await Upload(photo, "MemberPhoto")) == null
            || icon != null && (iconPath = await Upload(icon, "MemberIcon")) == null)
            return BadRequest(new { code = 400, message = "이미지를 저장하지 못했습니다." });

        // Fields are copied one by one onto the tracked row; SID is not taken from the form, and
        // Photo and Icon are set from the uploads below.
        member.GradeID = request.GradeID;
        member.Email = request.Email;
        member.Name = request.Name;
        member.FullName = request.FullName ?? string.Empty;
        member.FirstName = request.FirstName ?? string.Empty;
        member.LastName = request.LastName ?? string.Empty;
        // A blank password leaves the stored hash untouched.
        if (!string.IsNullOrEmpty(request.Password)) member.Password = new PasswordHasher<object>().HashPassword(member, request.Password);
        member.Intro = request.Intro;
        member.Summary = request.Summary;
        member.Phone = request.Phone;
        member.Birthday = request.Birthday;
        member.Gender = request.Gender;
        member.Coin = request.Coin;
        member.Exp = request.Exp;
        member.IsEmailVerified = request.IsEmailVerified;
        member.IsAuthCertified = request.IsAuthCertified;
        member.IsDenied = request.IsDenied;
        member.IsAdmin = request.IsAdmin;
        member.UpdatedAt = DateTime.Now;
        // UserAsync runs before the old images are removed and before the save, so an Identity
        // failure returns with the old image files and the stored row unchanged.
        var result = await UserAsync(member, request.Password);
        if (!result.Succeeded) return BadRequest(new { code = 400, message = Describe(result) });

        // A new file or the remove flag drops the stored one.
        if ((IsPhotoRemove || photoPath != null) && member.Photo != null) { await Remove(member.Photo); member.Photo = null; }
        // With no new file the kept path stays; after a removal with no new file it stays null.
        member.Photo = photoPath ?? member.Photo;
        if ((IsIconRemove || iconPath != null) && member.Icon != null) { await Remove(member.Icon); member.Icon = null; }
        member.Icon = iconPath ?? member.Icon;

        await context.SaveChangesAsync();

        return Ok(new
        {
            code = 200,
            message = ""
        });
    }

    [HttpPost("List/{id}/Delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(int id)
    {
        using var context = ContextFactory.Create;
        // The logs that may outlive their member are loaded so that their MemberID is cleared.
        var member = await context.Member.Include(m => m.LoginLog).Include(m => m.EmailLog).FirstOrDefaultAsync(m => m.ID == id);
        if (member == null) return NotFound(new { code = 404, message = "회원을 찾을 수 없습니다." });

        context.Member.Remove(member);
        await context.SaveChangesAsync();
        // Identity users are deleted only after the member rows are saved.
        await DeleteUsersAsync(id);

        return Ok(new 
        {
            code = 200,
            message = "",
        });
    }

    [HttpPost("List/Delete")]
    public async Task<IActionResult> Delete([FromForm] int[] ids)
    {
        using var context = ContextFactory.Create;
        // RemoveRange loads the matching members with their logs when it enumerates the query, as
        // the single delete does; an empty ids array removes nothing.
        context.Member.RemoveRange(context.Member.Include(m => m.LoginLog).Include(m => m.EmailLog).Where(m => ids.Contains(m.ID)));
        await context.SaveChangesAsync();
        await DeleteUsersAsync(ids);

        return Ok(new
        {
            code = 200,
            message = ""
        });
    }

    /// <summary>
    /// The GET shows the member's approval settings (unset ones as false); they are posted to the
    /// POST action of the same name.
    /// </summary>
    [HttpGet("List/{id}/Approve")]
    public async Task<IActionResult> Approve(int id)
    {
        using var context = ContextFactory.Create;
        if (await context.Member.FindAsync(id) == null) return NotFound();

        var model = await context.MemberApprove.FindAsync(id) ?? new Models.Account.MemberApprove { MemberID = id };
        return View(model);
    }

    [HttpPost("List/Approve")]
    public async Task<IActionResult> Approve([FromForm] Models.Account.MemberApprove request)
    {
        using var context = ContextFactory.Create;
        // The member must exist before its approval row is created or changed.
        if (await context.Member.FindAsync(request.MemberID) == null)
            return NotFound(new { code = 404, message = "회원을 찾을 수 없습니다." });

        var approve = await context.MemberApprove.FindAsync(request.MemberID);
        // The first save for a member adds a row keyed by its MemberID; later saves update that
        // row.
        if (approve == null) context.MemberApprove.Add(approve = new Models.Account.MemberApprove { MemberID = request.MemberID });
        approve.IsReceiveSMS = request.IsReceiveSMS;
        approve.IsReceiveEmail = request.IsReceiveEmail;
        approve.IsReceiveNote = request.IsReceiveNote;
        approve.IsDisclosureInvest = request.IsDisclosureInvest;
        await context.SaveChangesAsync();

        return Ok(new 
        {
            code = 200,
            message = ""
        });
    }

    /// <summary>Why the member's SID, e-mail or name may not be saved: another member has it.</summary>
    private static async Task<string?> Duplicate(DefaultDbContext context, Models.Account.Member request)
    {
        // The checks run in this order, and only the first clash found is returned; excluding the
        // request's own ID lets an update keep its values.
        if (await context.Member.AnyAsync(m => m.ID != request.ID && m.SID == request.SID)) return "이미 사용중인 SID입니다.";
        if (await context.Member.AnyAsync(m => m.ID != request.ID && m.Email == request.Email)) return "이미 사용중인 이메일입니다.";
        if (await context.Member.AnyAsync(m => m.ID != request.ID && m.Name == request.Name)) return "이미 사용중인 닉네임입니다.";
        return null;
    }

    /// <summary>
    /// Keeps the member's Identity user, of the same id, in step: e-mail and user name, name, e-mail
    /// confirmed as the member's, and the password when one is given. Nothing is stored on a failure.
    /// </summary>
    private async Task<IdentityResult> UserAsync(Models.Account.Member member, string? password)
    {
        var user = await userManager.FindByIdAsync(member.ID.ToString());
        bool exists = user != null;
        // A missing user is created with the member's ID as its id, which ties the two together.
        user ??= new Models.Interfaces.IUser { Id = member.ID.ToString() };
        // The e-mail doubles as the user name.
        user.UserName = user.Email = member.Email;
        user.Name = member.Name;
        user.EmailConfirmed = member.IsEmailVerified;
        // A new user is created with a password only when one was given.
        if (!exists)
            return string.IsNullOrEmpty(password) ? await userManager.CreateAsync(user) : await userManager.CreateAsync(user, password);
        // For an existing user, a given password replaces the old one through a freshly generated
        // reset token, which needs no old password; otherwise only the profile fields are updated.
        return string.IsNullOrEmpty(password) ? await userManager.UpdateAsync(user)
            : await userManager.ResetPasswordAsync(user, await userManager.GeneratePasswordResetTokenAsync(user), password);
    }

    /// <summary>
    /// Joins every Identity error description with single spaces into one message.
    /// </summary>
    private static string Describe(IdentityResult result) => string.Join(" ", result.Errors.Select(error => error.Description));

    private async Task DeleteUsersAsync(params int[] ids)
    {
        // Ids with no Identity user are skipped.
        foreach (int id in ids)
            if (await userManager.FindByIdAsync(id.ToString()) is { } user)
                await userManager.DeleteAsync(user);
    }

    /// <summary>
    /// Stores the image as WebP in the folder under the upload root, as the grade icons are; its
    /// web path, or null when the file is no image.
    /// </summary>
    private static async Task<string?> Upload(IFormFile file, string name)
    {
        var fileSettingSection = Program.Configuration.GetSection("Components:StorageServices:FileSettings");
        var fileSettings = fileSettingSection.Get<Core.Implements.Services.Storages.FileSettings>();
        // No FolderMatched entry names member images, so they keep their own size.
        var folder = (Path: Path.Combine("wwwroot", fileSettings.FileUploadRootSubPath, name), Left: 0, Top: 0, Width: 0, Height: 0);

        var convertType =
            (Constants.Program.IMAGE_WEBP_TYPE
                     , Constants.Program.IMAGE_WEBP_ENCODING);

        var result = await Core.Implements.Tasks.TaskProvider.Instance.CreateTask(async () =>
                    await Core.Implements.Services.Storages.StorageServicesProvider.Instance.CreateService().Do(async service =>
                    {
                        // The form file's stream is opened and disposed inside the storage
                        // callback.
                        await using Stream fs = file.OpenReadStream();
                        await service.FileUpload(fs, folder, convertType);
                    }));
        return result.Path;
    }

    /// <summary>Removes the file at the web path that Upload gave.</summary>
    private static Task Remove(string path) =>
        Core.Implements.Services.Storages.StorageServicesProvider.Instance.CreateService().Do(async service =>
            await service.FileDelete(Path: Path.Combine("wwwroot", path.TrimStart('/'))));
}
