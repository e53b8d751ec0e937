/*
 * Lists boards and board groups in their set order for the group editor, and replaces the whole
 * set of board groups with the submitted form list.
 */
using belmerel.Models;
using belmerel.Models.BBS;
using belmerel.Models.Views;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace belmerel.Controllers.BBS.Board;

[Authorize]
[Route("BBS/Board")]
public class GroupController : Controller {

    [HttpGet("Group")]
    public IActionResult Index() {
        var boards = Program.database.Board
            .OrderBy(board => board.Order)
            .ToList();

        var groups = Program.database.BoardGroup
            .OrderBy(group => group.Order)
            .ToList();

        return View(new BoardIndexViewModel { 
            Boards = boards, 
            Groups = groups
        });
    }

    [HttpPost("Group")]
    public async Task<IActionResult> Save([FromForm]List<BoardGroup> request) {
        // ExecuteDelete runs at once against the database, outside the change tracker, so this
        // transaction is what ties the delete to the re-inserts; if anything throws before Commit,
        // disposing the transaction rolls the delete back.
        using var transaction = Program.database.Database.BeginTransaction();
        Program.database.BoardGroup.ExecuteDelete();

        foreach (var group in request) {
            // Only Code, Name, Order and NeedPermission are copied into each new row; other
            // submitted fields are not carried over.
            Program.database.BoardGroup.Add(new BoardGroup { 
                Code = group.Code,
                Name = group.Name,
                Order = group.Order,
                NeedPermission = group.NeedPermission
            });
        }

        Program.database.SaveChanges();
        transaction.Commit();

        return new JsonResult(new { 
            success = true
        });
    }
}
