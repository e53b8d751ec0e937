/*
 * Browses, inspects and deletes login log entries for all members. Index builds one query from
 * optional filters: a keyword matched against the account (search 1) or the IP address (search 2),
 * and an inclusive date range. It then pages the result newest first and echoes every filter
 * through ViewBag so the view can rebuild its links. View gathers the member and client details
 * for one entry, and the two Delete overloads remove one entry or a batch.
 */
using belmerel.Models;
using belmerel.Models.Database;
using belmerel.Models.Log;
using belmerel.Models.Views;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;

namespace belmerel.Controllers.Member.Log;

[Authorize]
[Route("Member/Log")]
public partial class LoginController : Controller {

    [HttpGet("Login")]
    public async Task<IActionResult> Index([FromQuery] int page = 1, int perPage = 10, byte? search = null, string? keyword = null, string? startAt = null, string? endAt = null) {
        var query = Program.database.LoginLog.AsQueryable();
        // Any other search value, including null, ignores the keyword.
        if (!string.IsNullOrEmpty(keyword)) {
            query = search switch {
                1 => query.Where(log => log.Account!.Contains(keyword)),
                2 => query.Where(log => log.IpAddress!.Contains(keyword)),
                _ => query
            };
        }
        // Dates that fail to parse are ignored; the start counts from midnight of the given day.
        if (DateTime.TryParse(startAt, out var start)) query = query.Where(log => log.CreatedAt >= start.Date);
        // The end is exclusive at the next midnight, so the whole endAt day is included.
        if (DateTime.TryParse(endAt, out var end)) query = query.Where(log => log.CreatedAt < end.Date.AddDays(1));

        ViewBag.CurrentPage = page;
        ViewBag.PerPage = perPage;
        ViewBag.Search = search;
        ViewBag.Keyword = keyword;
        ViewBag.StartAt = startAt;
        ViewBag.EndAt = endAt;
        
        return View(await PaginatedList<LoginLog>.CreateAsync(query.OrderByDescending(log => log.ID), page, perPage));
    }
    
    [HttpGet("Login/{id}")]
    public async Task<IActionResult> View([FromRoute]int id) {
        var log = Program.database.LoginLog
            .Where(log => log.ID == id)
            .FirstOrDefault();

        if (log == null) return NotFound();

        // An entry whose MemberID matches no Identity user returns 404.
        var user = await userManager.FindByIdAsync(log.MemberID.ToString());
        if (user == null) return NotFound();

        // A missing IP is passed on as an empty string; the user agent goes to
        // Networks.GetClientInfo as stored.
        var ip = log.IpAddress ?? string.Empty;

        var result = Networks.GetClientInfo(log.UserAgent, ip);

        ViewBag.Result = result;
        ViewBag.Log = log;
        ViewBag.User = user;

        return View();
    }
    
    /// <summary>
    /// Single-entry delete requires an antiforgery token and returns 404 when no entry has this id.
    /// </summary>
    [HttpPost("Login/{id}/Delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(int id) {
        var log = Program.database.LoginLog
            .FirstOrDefault(log => log.ID == id);
        if (log == null) return NotFound();

        Program.database.LoginLog.Remove(log);
        Program.database.SaveChanges();

        return new JsonResult(new {
            success = true
        });
    }

    [HttpPost("Login/Delete")]
    public async Task<IActionResult> Delete([FromForm] int[] ids) {
        // Ids with no matching row are skipped and an empty array deletes nothing; both cases
        // still return success.
        var logs = Program.database.LoginLog.Where(log => ids.Contains(log.ID)).ToList();
        Program.database.LoginLog.RemoveRange(logs);
        Program.database.SaveChanges();

        return new JsonResult(new {
            success = true
        });
    }
}
