/*
 * Browses and deletes nickname change log entries, the rows ChangeNickname writes when a member
 * renames. Index filters, pages and echoes its filters the same way as the login log browser, with
 * search 1 matching the old name and search 2 the new one. The Delete overloads remove one entry
 * by id or a batch of ids.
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
public class NameController : Controller {

    [HttpGet("Name")]
    public async Task<IActionResult> Index([FromQuery] int page = 1, int perPage = 10, byte? search = null, string? keyword = null, string? startAt = null, string? endAt = null) {
        var query = Program.database.NameChangeLog.AsQueryable();
        // The keyword filter applies only when keyword is non-empty, and any search value other
        // than 1 or 2 leaves the query unchanged.
        if (!string.IsNullOrEmpty(keyword)) {
            query = search switch {
                1 => query.Where(log => log.BeforeName.Contains(keyword)),
                2 => query.Where(log => log.AfterName.Contains(keyword)),
                _ => query
            };
        }
        // Start counts from midnight and end runs to the following midnight, so both named days
        // are fully included; dates that fail to parse are dropped.
        if (DateTime.TryParse(startAt, out var start)) query = query.Where(log => log.CreatedAt >= start.Date);
        if (DateTime.TryParse(endAt, out var end)) query = query.Where(log => log.CreatedAt < end.Date.AddDays(1));

        ViewBag.CurrentPage = page;
        ViewBag.PerPage = perPage;
        ViewBag.Search = search;
        ViewBag.Keyword = keyword;
        ViewBag.StartAt = startAt;
        ViewBag.EndAt = endAt;
        
        // Newest entries first by ID, with page and perPage passed straight to PaginatedList.
        return View(await PaginatedList<NameChangeLog>.CreateAsync(query.OrderByDescending(log => log.ID), page, perPage));
    }

    [HttpPost("Name/{id}/Delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(int id) {
        var name = Program.database.NameChangeLog
            .FirstOrDefault(name => name.ID == id);
        // Returns 404 when no entry has this id.
        if (name == null) return NotFound();

        Program.database.NameChangeLog.Remove(name);
        Program.database.SaveChanges();

        return new JsonResult(new {
            success = true
        });
    }

    [HttpPost("Name/Delete")]
    public async Task<IActionResult> Delete([FromForm] int[] ids) {
        // Unmatched ids are ignored and an empty array removes nothing; the response reports
        // success either way.
        var logs = Program.database.NameChangeLog.Where(log => ids.Contains(log.ID)).ToList();
        Program.database.NameChangeLog.RemoveRange(logs);
        Program.database.SaveChanges();

        return new JsonResult(new {
            success = true
        });
    }
}
