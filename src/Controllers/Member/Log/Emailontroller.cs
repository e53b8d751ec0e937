#pragma warning disable CS1998
using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace belmerel.Controllers.Member.Log;

/// <summary>
/// The routes come from the attributes, so the class name does not affect the Member/Log/Email
/// URLs.
/// </summary>
[Authorize]
[Route("Member/Log")]
public class Emailontroller : Controller
{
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
       
    }

    /// <summary>
    /// Paging defaults to page 1 with 10 rows; startAt and endAt are plain strings, not parsed
    /// dates.
    /// </summary>
    [HttpGet("Email")]
    public async Task<IActionResult> Index([FromQuery] int page = 1, int perPage = 10,
        byte?               search  = null, 
        string              keyword = null,
        string              startAt = null,
        string              endAt   = null)
    {
        return View();
    }

    [HttpGet("Email/{id}/Delete")]
    public async Task<IActionResult> Delete(int id)
    {
        await Task.CompletedTask;

        return Ok(new
        {
            code = 200,
            message = ""
        });
    }

    /// <summary>
    /// Batch delete takes the ids as repeated form fields; an empty array still returns success.
    /// </summary>
    [HttpPost("Email/Delete")]
    public async Task<IActionResult> Delete([FromForm] int[] ids)
    {
        await Task.CompletedTask;

        return Ok(new
        {
            code = 200,
            message = ""
        });
    }
}
