/*
 * Lists roles for the user admin page, shows one user with a flag for the Admin role, and replaces
 * a user's roles. Update guards the Admin role in two ways. A caller not in Admin cannot grant
 * Admin, which is matched case-insensitively. Such a caller also cannot change the roles of a user
 * who already holds Admin.
 */
using belmerel.Models;
using belmerel.Models.Database;
using belmerel.Models.Views;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;

namespace belmerel.Controllers.Director;

[Authorize]
[Route("Director")]
public partial class UserController : Controller {

    [HttpGet("User")]
    public async Task<IActionResult> Index() {
        ViewBag.Roles = roleManager.Roles.ToList();

        return View();
    }

    [HttpGet("User/{userID}")]
    public async Task<IActionResult> Edit(string userID) {
        var user = await userManager.FindByIdAsync(userID);

        if (user == null) return BadRequest(Response.Error("사용자를 찾을수 없습니다."));
        
        // IsAdmin lets the edit view show whether the displayed user is in the Admin role.
        ViewBag.IsAdmin = await userManager.IsInRoleAsync(user, "Admin");
        ViewBag.Member = user;

        return View();
    }

    [HttpPost("User")]
    public async Task<IActionResult> Update(UserViewModel request) {
        // ID must be present but is not used further; the target user is looked up by
        // request.User.
        if (request.ID == null)
            return BadRequest(Response.Error("Id를 확인하여 주세요."));

        if (request.User == null)
            return BadRequest(Response.Error("회원 Id를 확인하여 주세요."));

        var actor = await userManager.GetUserAsync(HttpContext.User);
        if (actor == null)
            return NotFound(Response.Error("해당 사용자를 찾을수 없습니다."));

        // The actor's Admin membership is read once and reused for both checks below.
        var actorIsAdmin = await userManager.IsInRoleAsync(actor, "Admin");
        if (!actorIsAdmin && request.Roles != null && request.Roles.Contains("Admin", StringComparer.OrdinalIgnoreCase))
            return BadRequest(Response.Error("해당 사용자가 역활을 변경할 권한이 없습니다."));

        var user = await userManager.FindByIdAsync(request.User);
        if (user == null)
            return NotFound(Response.Error("사용자를 찾을수 없습니다."));

        if (!actorIsAdmin && await userManager.IsInRoleAsync(user, "Admin"))
            return BadRequest(Response.Error("해당 사용자가 역활을 변경할 권한이 없습니다."));

        // Roles are replaced, not merged: every current role is removed first and the requested
        // ones are added afterwards.
        var roles = await userManager.GetRolesAsync(user);

        var removeResult = await userManager.RemoveFromRolesAsync(user, roles);
        if (removeResult.Errors.Any())
            return BadRequest(Response.Error("역활에서 제거했으나 실패하였습니다."));

        // A null Roles list leaves the user with no roles.
        if (request.Roles != null) {
            var addResult = await userManager.AddToRolesAsync(user, request.Roles);
            if (addResult.Errors.Any())
                return BadRequest(Response.Error("역활에서 추가했으나 실패하였습니다."));
        }

        return new JsonResult(new
        {
            success = true,
            userID = user.Id
        });
    }
}
