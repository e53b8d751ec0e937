/*
 * Shows the banner positions to signed-in users and saves the whole list back in one post. Save
 * compares the posted rows with the stored ones by ID, then removes, updates or adds positions in
 * a single SaveChangesAsync.
 */
#pragma warning disable CS1998
using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace belmerel.Controllers.Page.Banner;

[Authorize]
[Route("Page")]
public class PositionController : Controller
{
    [Route("Banner/Error")]
    [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
    public IActionResult Error()
    {
        return View(new Models.ErrorViewModel
        {
            RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier
        });
    }

    [HttpGet("Banner")]
    public IActionResult Index()
    {
        using var context = Data.ContextFactory.Create;
        return View(context.BannerPosition.OrderBy(x => x.ID).ToList());
    }

    /// <summary>
    /// The whole set of positions arrives in one form post as an indexed list; stored positions
    /// missing from the set are removed with their items.
    /// </summary>
    [HttpPost("Banner")]
    public async Task<IActionResult> Save([FromForm] List<Models.Page.Banner.BannerPosition> request)
    {
        using var context = Data.ContextFactory.Create;
        var stored = context.BannerPosition.ToList();
        // A stored position whose ID is absent from the post is removed; an empty post removes
        // every stored position.
        context.BannerPosition.RemoveRange(stored.Where(x => !request.Any(r => r.ID == x.ID)));
        foreach (var row in request)
        {
            // A row with an ID of 0 or less, or an ID no stored position has, is added as new; for
            // example, stored IDs 1, 2 and 3 with posted IDs 1 and 0 remove 2 and 3, update 1 and
            // add one row.
            var position = stored.FirstOrDefault(x => row.ID > 0 && x.ID == row.ID);
            if (position == null)
            {
                row.CreatedAt = DateTime.Now;
                context.BannerPosition.Add(row);
                continue;
            }
            position.Code = row.Code;
            position.Subject = row.Subject;
            position.IsActive = row.IsActive;
            position.UpdatedAt = DateTime.Now;
        }
        await context.SaveChangesAsync();
        return Ok(new
        {
            code = 200,
            message = ""
        });
    }
}
