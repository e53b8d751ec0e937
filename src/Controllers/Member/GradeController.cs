#pragma warning disable CS1998
using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace belmerel.Controllers.Member;

[Authorize]
[Route("Member")]
public class GradeController : Controller
{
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
        return View();
    }

    [HttpGet("Grade/Write")]
    public IActionResult Write()
    {
        return View();
    }

    /// <summary>
    /// Unlike the banner controller, this action does not check ModelState, so invalid grade data
    /// still reaches the upload.
    /// </summary>
    [HttpPost("Grade/Create")]
    public async Task<IActionResult> Create(Models.Account.MemberGrade request, IFormFile Image)
    {
        if (Image != null)
        {
            var result = new Core.Abstractions.Services.Storages.Result();
            var fileSettingSection = Program.Configuration.GetSection("Components:StorageServices:FileSettings");
            var fileSettings = fileSettingSection.Get<Core.Implements.Services.Storages.FileSettings>();

            // First throws if no FolderMatched entry uses the grade sub path.
            var folderMatched = fileSettings.FolderMatched.First(x => x.Value.SubPath == Constants.WebRoute.GRADE);
            // Grade icons are stored under wwwroot in the GradeIcon folder with the crop box from
            // configuration, and converted to WebP like banners.
            var folder = (Path: Path.Combine("wwwroot", fileSettings.FileUploadRootSubPath, "GradeIcon"), 
                                    Left: folderMatched.Value.Left, 
                                    Top: folderMatched.Value.Top, 
                                    Width: folderMatched.Value.Width, 
                                    Height: folderMatched.Value.Height);

            var convertType =
                (Constants.Program.IMAGE_WEBP_TYPE
                         , Constants.Program.IMAGE_WEBP_ENCODING);

            result = await Core.Implements.Tasks.TaskProvider.Instance.CreateTask(async () =>
                        await Core.Implements.Services.Storages.StorageServicesProvider.Instance.CreateService().Do(async service =>
                        {
                            await using Stream fs = Image.OpenReadStream();
                            await service.FileUpload(fs, folder, convertType);
                        }));
        }

        return Ok(new
        {
            code = 200,
            message = ""
        });
    }

    [HttpGet("Grade/{id}/Edit")]
    public async Task<IActionResult> Edit(int id)
    {
        await Task.CompletedTask;

        return View();
    }

    [HttpPost("Grade/Update")]
    public async Task<IActionResult> Update(Models.Account.MemberGrade request, IFormFile Image, [FromForm] bool IsImageRemove = false)
    {
        // The folder settings are read only when a new image is sent; the removal below builds its
        // own path.
        if (Image != null)
        {
            var result = new Core.Abstractions.Services.Storages.Result();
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

            result = await Core.Implements.Tasks.TaskProvider.Instance.CreateTask(async () =>
                        await Core.Implements.Services.Storages.StorageServicesProvider.Instance.CreateService().Do(async service =>
                        {
                            await using Stream fs = Image.OpenReadStream();
                            await service.FileUpload(fs, folder, convertType);
                        }));
        }

        // The removal path is built from Program.StoragePath and the grade id, not from the upload
        // folder above, so the two must point at the same place for a removal to match an upload.
        if (IsImageRemove)
        {
            var task = Core.Implements.Tasks.TaskProvider.Instance.CreateTask(async () =>
                await Core.Implements.Services.Storages.StorageServicesProvider.Instance.CreateService().Do(async service =>
                {
                    // request.Id is taken from the posted form, so the id the form sends decides
                    // which icon is removed.
                    await service.FileDelete(Path: Path.Combine(Program.StoragePath, "GradeIcon", request.Id.ToString()));
                }));
            await task;
        }

        return Ok(new
        {
            code = 200,
            message = ""
        });
    }

    [HttpGet("Grade/{id}/Delete")]
    public async Task<IActionResult> Delete(int id)
    {
        await Task.CompletedTask;

        return Ok(new
        {
            code = 200,
            message = "",
        });
    }
}
