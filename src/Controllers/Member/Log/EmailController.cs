/*
 * Lists, filters and deletes the stored e-mail log for signed-in users under Member/Log/Email.
 * Every action works on the static Program.database context instead of opening its own. The list
 * narrows one query by keyword and day range, then pages it newest first.
 */
#pragma warning disable CS1998
using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using belmerel.Models.Database;

namespace belmerel.Controllers.Member.Log;

[Authorize]
[Route("Member/Log")]
public class EmailController : Controller
{
    [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
    public IActionResult Error()
    {
        return View(new Models.ErrorViewModel
        {
            RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier
        });
    }

    /// <summary>
    /// Overrides the per-action hook and does nothing in it.
    /// </summary>
    public override void OnActionExecuting(ActionExecutingContext context)
    {
       
    }

    /// <summary>
    /// Paging defaults to page 1 with 10 rows; startAt and endAt are plain strings, read as the
    /// first and last day of the log (an unreadable one is ignored); search picks the field the
    /// keyword is looked for in (1 to address, 2 to name, 3 subject).
    /// </summary>
    [HttpGet("Email")]
    public async Task<IActionResult> Index([FromQuery] int page = 1, int perPage = 10,
        byte?               search  = null, 
        string              keyword = null,
        string              startAt = null,
        string              endAt   = null)
    {
        var query = Program.database.EmailLog.AsQueryable();
        if (!string.IsNullOrEmpty(keyword))
        {
            // A search code outside 1 to 3 leaves the keyword unused.
            query = search switch
            {
                1 => query.Where(log => log.ToAddress.Contains(keyword)),
                2 => query.Where(log => log.ToName.Contains(keyword)),
                3 => query.Where(log => log.Subject.Contains(keyword)),
                _ => query
            };
        }
        // The end bound keeps rows before midnight after the end day, so logs from the whole last
        // day are listed.
        if (DateTime.TryParse(startAt, out var start)) query = query.Where(log => log.CreatedAt >= start.Date);
        if (DateTime.TryParse(endAt, out var end)) query = query.Where(log => log.CreatedAt < end.Date.AddDays(1));

        // Paging follows descending ID, so the newest entries come first.
        return View(await PaginatedList<Models.Log.EmailLog>.CreateAsync(query.OrderByDescending(log => log.ID), page, perPage));
    }

    [HttpPost("Email/{id}/Delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(int id)
    {
        var log = Program.database.EmailLog.FirstOrDefault(log => log.ID == id);
        // A missing log gives a 404 with an empty message.
        if (log == null) return NotFound(new { code = 404, message = "" });

        Program.database.EmailLog.Remove(log);
        await Program.database.SaveChangesAsync();

        return Ok(new
        {
            code = 200,
            message = ""
        });
    }

    [HttpPost("Email/Delete")]
    public async Task<IActionResult> Delete([FromForm] int[] ids)
    {
        // RemoveRange loads the matching logs before deleting them; ids that match no row are
        // ignored, and an empty array deletes nothing.
        Program.database.EmailLog.RemoveRange(Program.database.EmailLog.Where(log => ids.Contains(log.ID)));
        await Program.database.SaveChangesAsync();

        return Ok(new
        {
            code = 200,
            message = ""
        });
    }
}
