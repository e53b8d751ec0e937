/*
 * Lets signed-in users list, add, edit and delete member grades, each a name with an optional icon
 * image. Create and Update share one upload path: the form's Image file is streamed to the storage
 * service, converted to WebP and cropped by the FolderMatched settings for the grade route. The
 * stored path then becomes the grade's Icon. Each action opens its own database context from
 * ContextFactory and disposes it when the action ends. Deleting a grade first detaches its members
 * and then removes the row.
 */
#pragma warning disable CS1998
using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using belmerel.Data;
using Microsoft.EntityFrameworkCore;

namespace belmerel.Controllers.Member;

/// <summary>
/// Authorize applies to every action, and the Member route prefix places all of them under
/// Member/Grade.
/// </summary>
[Authorize]
[Route("Member")]
public class GradeController : Controller
{
    [HttpGet("Grade/Error")]
    [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
    public IActionResult Error()
    {
        return View(new Models.ErrorViewModel
        {
            RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier
        });
    }

    [HttpGet("Grade")]
    public IActionResult Index()
    {
        using var context = ContextFactory.Create;
        // ToList runs the query before the context is disposed at the end of the method, so the
        // view gets loaded rows rather than a query on a closed context.
        return View(context.MemberGrade.OrderBy(grade => grade.Id).ToList());
    }

    [HttpGet("Grade/Write")]
    public IActionResult Write()
    {
        return View();
    }

    /// <summary>
    /// The Image parameter binds the form file field of that name and may be absent; without it the
    /// grade is saved with the Icon bound from the form.
    /// </summary>
    [HttpPost("Grade/Create")]
    public async Task<IActionResult> Create(Models.Account.MemberGrade request, IFormFile Image)
    {
        if (Image != null)
        {
            var fileSettingSection = Program.Configuration.GetSection("Components:StorageServices:FileSettings");
            var fileSettings = fileSettingSection.Get<Core.Implements.Services.Storages.FileSettings>();

            // First throws when no configured folder has the grade sub path, so the upload needs
            // that entry in configuration.
            var folderMatched = fileSettings.FolderMatched.First(x => x.Value.SubPath == Constants.WebRoute.GRADE);
            var folder = (Path: Path.Combine("wwwroot", fileSettings.FileUploadRootSubPath, "GradeIcon"), 
                                    Left: folderMatched.Value.Left, 
                                    Top: folderMatched.Value.Top, 
                                    Width: folderMatched.Value.Width, 
                                    Height: folderMatched.Value.Height);

            var convertType =
                (Constants.Program.IMAGE_WEBP_TYPE
                         , Constants.Program.IMAGE_WEBP_ENCODING);

            // The upload runs through the task provider and a storage service created for this
            // call; a failed result ends the request with its message as a 400, and nothing is
            // saved.
            var result = await Core.Implements.Tasks.TaskProvider.Instance.CreateTask(async () =>
                        await Core.Implements.Services.Storages.StorageServicesProvider.Instance.CreateService().Do(async service =>
                        {
                            await using Stream fs = Image.OpenReadStream();
                            await service.FileUpload(fs, folder, convertType);
                        }));
            if (!result.Success) return BadRequest(new { code = 400, message = result.Message });
            request.Icon = result.Path;
        }

        using var context = ContextFactory.Create;
        context.MemberGrade.Add(request);
        await context.SaveChangesAsync();

        return Ok(new
        {
            code = 200,
            message = ""
        });
    }

    [HttpGet("Grade/{id}/Edit")]
    public async Task<IActionResult> Edit(int id)
    {
        using var context = ContextFactory.Create;
        var grade = await context.MemberGrade.FindAsync(id);
        // An unknown id gives a plain 404 page, unlike Update and Delete, which answer with a JSON
        // body.
        if (grade == null) return NotFound();

        return View(grade);
    }

    [HttpPost("Grade/Update")]
    public async Task<IActionResult> Update(Models.Account.MemberGrade request, IFormFile Image, [FromForm] bool IsImageRemove = false)
    {
        using var context = ContextFactory.Create;
        // The grade is looked up by the posted Id; only Name and Icon are copied onto the tracked
        // row, so other posted fields are ignored.
        var grade = await context.MemberGrade.FindAsync(request.Id);
        if (grade == null) return NotFound(new { code = 404, message = "등급을 찾을 수 없습니다." });
        // The old path is kept before any upload replaces grade.Icon, so the removal below can
        // still name the earlier file.
        var icon = grade.Icon;
        grade.Name = request.Name;

        if (Image != null)
        {
            var fileSettingSection = Program.Configuration.GetSection("Components:StorageServices:FileSettings");
            var fileSettings = fileSettingSection.Get<Core.Implements.Services.Storages.FileSettings>();

            var folderMatched = fileSettings.FolderMatched.First(x => x.Value.SubPath == Constants.WebRoute.GRADE);
            var folder = (Path: Path.Combine("wwwroot", fileSettings.FileUploadRootSubPath, "GradeIcon"), 
                                    Left: folderMatched.Value.Left, 
                                    Top: folderMatched.Value.Top, 
                                    Width: folderMatched.Value.Width, 
                                    Height: folderMatched.Value.Height);

            var convertType =
                (Constants.Program.IMAGE_WEBP_TYPE
                         , Constants.Program.IMAGE_WEBP_ENCODING);

            var result = await Core.Implements.Tasks.TaskProvider.Instance.CreateTask(async () =>
                        await Core.Implements.Services.Storages.StorageServicesProvider.Instance.CreateService().Do(async service =>
                        {
                            await using Stream fs = Image.OpenReadStream();
                            await service.FileUpload(fs, folder, convertType);
                        }));
            if (!result.Success) return BadRequest(new { code = 400, message = result.Message });
            grade.Icon = result.Path;
        }

        // The removal removes the icon stored before this update (the file an earlier upload wrote
        // in the GradeIcon folder); a new image sent with it stays.
        if (IsImageRemove)
        {
            await Core.Implements.Tasks.TaskProvider.Instance.CreateTask(async () =>
                await Core.Implements.Services.Storages.StorageServicesProvider.Instance.CreateService().Do(async service =>
                {
                    // Only the file name of the old path is kept and joined again under
                    // Program.StoragePath, so the folder part of the stored path is not used.
                    await service.FileDelete(Path: Path.Combine(Program.StoragePath, "GradeIcon", Path.GetFileName(icon)));
                }));
            if (Image == null) grade.Icon = null;
        }
        await context.SaveChangesAsync();

        return Ok(new
        {
            code = 200,
            message = ""
        });
    }

    [HttpPost("Grade/{id}/Delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(int id)
    {
        using var context = ContextFactory.Create;
        var grade = await context.MemberGrade.FindAsync(id);
        if (grade == null) return NotFound(new { code = 404, message = "등급을 찾을 수 없습니다." });

        // Members of the grade keep no grade.
        await context.Member.Where(member => member.GradeID == id).ExecuteUpdateAsync(set => set.SetProperty(member => member.GradeID, (int?)null));
        // ExecuteUpdateAsync above runs at once, outside this SaveChangesAsync, so the members are
        // already detached when the grade row is removed.
        context.MemberGrade.Remove(grade);
        await context.SaveChangesAsync();

        return Ok(new
        {
            code = 200,
            message = "",
        });
    }
}
