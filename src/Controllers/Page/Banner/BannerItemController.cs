/*
 * Manages banner items for signed-in users: a paged list filtered by position, forms to create and
 * edit an item with an optional image, and single and bulk deletes. Before each action the banner
 * positions are loaded into ViewData for the views. Create and Update upload the image as WebP,
 * cropped by the banner folder settings, and save through a fresh context. They then publish a
 * banner message on the Redis broadcast channel, as the bulk delete also does.
 */
#pragma warning disable CS1998
using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;

namespace belmerel.Controllers.Page.Banner;

/// <summary>
/// Every action requires an authenticated user; the route prefix makes item URLs live under
/// Page/Banner. Named apart from the FAQ ItemController, since links and redirects find a
/// controller by its name.
/// </summary>
[Authorize]
[Route("Page/Banner")]
public class BannerItemController : Controller
{
    [Route("Item/Error")]
    [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
    public IActionResult Error()
    {
        return View(new Models.ErrorViewModel
        {
            RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier
        });
    }

    public override void OnActionExecuting(ActionExecutingContext context)
    {
        // Runs before every action, posts included, and opens its own short-lived context for the
        // position list.
        using var database = Data.ContextFactory.Create;
        // ToList loads the positions before the context is disposed, so views read a plain list.
        ViewData["positions"] = database.BannerPosition.OrderBy(x => x.ID).ToList();
    }

    /// <summary>
    /// positionID is optional in the route, so Item alone lists the items of all positions.
    /// </summary>
    [HttpGet("Item/{positionID?}")]
    public async Task<IActionResult> Index(int? positionID, [FromQuery] int page = 1)
    {
        using var context = Data.ContextFactory.Create;
        // A null positionID matches every item; otherwise one position is shown, ordered by
        // position, then the item's Order, then ID, so ties keep a fixed order.
        var query = context.BannerItem.Where(x => positionID == null || x.PositionID == positionID)
            .OrderBy(x => x.PositionID).ThenBy(x => x.Order).ThenBy(x => x.ID);
        // The page size is fixed at 10 rows.
        return View(await Models.Database.PaginatedList<Models.Page.Banner.BannerItem>.CreateAsync(query, page, 10));
    }

    //작성screen
    [HttpGet("Item/Write")]
    public IActionResult Write()
    {
        return View();
    }

    //작성
    [HttpPost("Item/Create")]
    public async Task<IActionResult> Create(Models.Page.Banner.BannerItem request, IFormFile? Image)
    {
        // Invalid model state answers with the validation errors before any file is stored.
        if (!ModelState.IsValid)
        {
            return BadRequest(ModelState);
        }

        //Image
        if (Image != null)
        {
            var fileSettingSection = Program.Configuration.GetSection("Components:StorageServices:FileSettings");
            var fileSettings = fileSettingSection.Get<Core.Implements.Services.Storages.FileSettings>();

            // First throws when no configured folder has the banner sub path.
            var folderMatched = fileSettings.FolderMatched.First(x => x.Value.SubPath == Constants.WebRoute.BANNER);
            var folder = (Path: Path.Combine("wwwroot", fileSettings.FileUploadRootSubPath, "BannerItem"), 
                                                    Left: folderMatched.Value.Left, 
                                                    Top: folderMatched.Value.Top, 
                                                    Width: folderMatched.Value.Width, 
                                                    Height: folderMatched.Value.Height);

            var convertType =
                (Constants.Program.IMAGE_WEBP_TYPE
                         , Constants.Program.IMAGE_WEBP_ENCODING);

            // A failed upload ends the request with its message as a 400 before the item is saved.
            var result = await Core.Implements.Tasks.TaskProvider.Instance.CreateTask(async () =>
                        await Core.Implements.Services.Storages.StorageServicesProvider.Instance.CreateService().Do(async service =>
                        {
                            await using Stream fs = Image.OpenReadStream();
                            await service.FileUpload(fs, folder, convertType);
                        }));
            if (!result.Success) return BadRequest(new { code = 400, message = result.Message });
            request.Image = result.Path;
        }
        using (var context = Data.ContextFactory.Create)
        {
            // CreatedAt is set by the server, not taken from the form.
            request.CreatedAt = DateTime.Now;
            context.BannerItem.Add(request);
            await context.SaveChangesAsync();
        }
        {
            // The banner message goes out only after the row is saved.
            await Core.Implements.Tasks.TaskProvider.Instance.CreateTask(async () =>
                await Core.Implements.Services.Databases.ConnectionRedisServicesProvider.Instance.CreateService().Do(async redis =>
                {
                    await redis.Broadcast!.PublishAsync(Core.StaticHelperSet.CreateQueueMessage(Constants.RedisMQ.MessageQueueID.Banner));
                }));

            return Ok(new
            {
                code = 200,
                message = ""
            });
        }
    }

    //수정 screen
    [HttpGet("Item/{id}/Edit")]
    public async Task<IActionResult> Edit(int id)
    {
        using var context = Data.ContextFactory.Create;
        var item = await context.BannerItem.FindAsync(id);
        // A missing item redirects to the Error action instead of returning 404.
        if (item == null)
            return RedirectToAction("Error");
        return View(item);
    }

    //수정
    [HttpPost("Item/Update")]
    public async Task<IActionResult> Update(Models.Page.Banner.BannerItem request, IFormFile? Image, [FromForm] bool IsImageRemove = false)
    {
        if (!ModelState.IsValid)
        {
            return BadRequest(ModelState);
        }

        using var context = Data.ContextFactory.Create;
        // The stored item is loaded by the posted ID; the request object is then filled out so it
        // can be copied onto it whole.
        var item = await context.BannerItem.FindAsync(request.ID);
        if (item == null)
            return NotFound();
        // Without the remove flag the stored image path is kept; Views and CreatedAt are copied
        // from the stored row so the form cannot change them.
        request.Image = IsImageRemove ? null : item.Image;
        request.Views = item.Views;
        request.CreatedAt = item.CreatedAt;
        request.UpdatedAt = DateTime.Now;

        var fileSettingSection = Program.Configuration.GetSection("Components:StorageServices:FileSettings");
        var fileSettings = fileSettingSection.Get<Core.Implements.Services.Storages.FileSettings>();

        // Update needs the banner folder entry in configuration in every case, since First throws
        // without it.
        var folderMatched = fileSettings.FolderMatched.First(x => x.Value.SubPath == Constants.WebRoute.BANNER);
        // The folder is built before the image check; the upload below uses it.
        var folder = (Path: Path.Combine("wwwroot", fileSettings.FileUploadRootSubPath, "BannerItem"), 
                        Left: folderMatched.Value.Left, 
                        Top: folderMatched.Value.Top, 
                        Width: folderMatched.Value.Width, 
                        Height: folderMatched.Value.Height);

        //Image
        if (Image != null)
        {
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
            // The new path goes onto the request, which SetValues below copies onto the stored
            // row.
            request.Image = result.Path;
        }

        // Removal deletes the item's stored image file; a new image sent with the remove flag is
        // kept.
        if (IsImageRemove && item.Image != null)
        {
            await Core.Implements.Tasks.TaskProvider.Instance.CreateTask(async () =>
                await Core.Implements.Services.Storages.StorageServicesProvider.Instance.CreateService().Do(async service =>
                {
                    // item.Image still holds the old path here, since SetValues has not run yet;
                    // the leading slash is trimmed so that Path.Combine keeps wwwroot in front.
                    await service.FileDelete(Path.Combine("wwwroot", item.Image.TrimStart('/')));
                }));
        }
        // SetValues copies every matching property of the request onto the tracked item, so the
        // fields filled in above decide what is saved.
        context.Entry(item).CurrentValues.SetValues(request);
        await context.SaveChangesAsync();
        {
            await Core.Implements.Tasks.TaskProvider.Instance.CreateTask(async () =>
                 await Core.Implements.Services.Databases.ConnectionRedisServicesProvider.Instance.CreateService().Do(async redis =>
                 {
                     await redis.Broadcast!.PublishAsync(Core.StaticHelperSet.CreateQueueMessage(Constants.RedisMQ.MessageQueueID.Banner));
                 }));

            return Ok(new
            {
                code = 200,
                message = ""
            });
        }
    }

    //삭제
    [HttpPost("Item/{id}/Delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(int id)
    {
        using var context = Data.ContextFactory.Create;
        // ExecuteDeleteAsync deletes in the database at once without loading the row, and an
        // unknown id still answers 200.
        await context.BannerItem.Where(x => x.ID == id).ExecuteDeleteAsync();

        return Ok(new
        {
            code = 200,
            message = "",
        });
    }

    //일괄삭제
    [HttpPost("Item/Delete")]
    public async Task<IActionResult> Delete([FromForm] int[] ids)
    {
        // The using statement covers only the delete, so the context is disposed before the
        // message is published.
        using (var context = Data.ContextFactory.Create)
            await context.BannerItem.Where(x => ids.Contains(x.ID)).ExecuteDeleteAsync();
        {
            await Core.Implements.Tasks.TaskProvider.Instance.CreateTask(async () =>
                await Core.Implements.Services.Databases.ConnectionRedisServicesProvider.Instance.CreateService().Do(async redis =>
                {
                    await redis.Broadcast!.PublishAsync(Core.StaticHelperSet.CreateQueueMessage(Constants.RedisMQ.MessageQueueID.Banner));
                }));
        }

        return Ok(new
        {
            code = 200,
            message = ""
        });
    }
}
