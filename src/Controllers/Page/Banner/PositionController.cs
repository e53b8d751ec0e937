#pragma warning disable CS1998
using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace belmerel.Controllers.Page.Banner;

/// <summary>
/// Positions are saved as one list posted to the same URL that shows the page.
/// </summary>
[Authorize]
[Route("Page")]
public class PositionController : Controller
{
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
        return View();
    }

    /// <summary>
    /// The whole set of positions arrives in one form post as an indexed list.
    /// </summary>
    [HttpPost("Banner")]
    public async Task<IActionResult> Save([FromForm] List<Models.Page.Banner.BannerPosition> request)
    {
        await Task.CompletedTask;
        return Ok(new
        {
            code = 200,
            message = ""
        });
    }
}
