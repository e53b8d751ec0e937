/*
 * Shows and replaces the permission claims attached directly to one Identity user. Index reads the
 * user's claims and keeps only those of type DatabaseHelper.USER_PERMISSION_CLAIM. Save removes
 * exactly those claims and then adds one claim per submitted permission, leaving claims of other
 * types untouched.
 */
using belmerel.Models;
using belmerel.Models.Database;
using belmerel.Models.Views;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace belmerel.Controllers.Director;


[Authorize]
[Route("Director")]
public partial class AttachController : Controller {

    [HttpGet("Attach")]
    public async Task<IActionResult> Index(string userID) {
        var user = await userManager.FindByIdAsync(userID);
        if (user == null) return NotFound();

        var claims = await userManager.GetClaimsAsync(user);

        return View(new AttachViewModel { 
            UserID = userID,
            Permissions = claims
                .Where(claim => claim.Type == DatabaseHelper.USER_PERMISSION_CLAIM)
                .Select(claim => claim.Value)
                .ToList()
        });
    }

    /// <summary>
    /// With no template of its own, this action answers POST on the controller's base route,
    /// Director.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> Save(AttachViewModel request) {
        if (request.UserID == null)
            return BadRequest(Response.Error("UserId를 정확하게 입력해주세요."));

        var user = await userManager.FindByIdAsync(request.UserID);
        if (user == null) 
            return NotFound(Response.Error("변경 요청한 사용자를 찾을 수 없습니다."));

        if (request.Permissions == null)
            return BadRequest(Response.Error("부여하고자 하는 권한을 찾을 수 없습니다."));

        var claims = (await userManager.GetClaimsAsync(user))
            .Where(claim => claim.Type == DatabaseHelper.USER_PERMISSION_CLAIM);

        // An empty permission list is accepted, so Save can strip a user of every direct
        // permission claim.
        var results = await userManager.RemoveClaimsAsync(user, claims);
        if (results.Errors.Any())
            return BadRequest(Response.Error("권한을 비우고 부여제하려 했으나 실패 하였습니다."));

        // Claims are added one call at a time after the removal has finished, so the user briefly
        // holds no permission claims between the two steps.
        foreach(var permission in request.Permissions) {
            var result = await userManager.AddClaimAsync(user, new global::System.Security.Claims.Claim(DatabaseHelper.USER_PERMISSION_CLAIM, permission));
        }

        return Ok(Response.Success("권한 부여가 성공하였습니다! 해당 사용자는 재로그인 되어야 처리되고 반영됩니다."));
    }
}
