/*
 * Creates Identity roles and edits the permission claims attached to a role through roleManager.
 * Add returns the new role's Id as JSON. The ManagePermissions GET reads the role's claims of type
 * USER_PERMISSION_CLAIM for the form. The POST rebuilds the role's claim list from the submitted
 * values.
 */
using belmerel.Controllers.Director;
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
public partial class RoleController : Controller {

    [HttpGet("Role")]
    public async Task<IActionResult> Index() {
        return View();
    }

    [HttpPost("Role")]
    public async Task<IActionResult> Add([FromForm(Name = "role_name")]string? name) {
        if (name == null) return BadRequest(Response.Error("필수 항목을 제대로 입력해주세요."));

        var role = new IdentityRole(name);
        
        var results = await roleManager
            .CreateAsync(role);

        // On failure only the first error's description is returned, because the loop returns on
        // its first pass.
        if (!results.Succeeded)
            foreach(var error in results.Errors)
                return BadRequest(Response.Error(error.Description));

        // IdentityRole generates its Id in the constructor, so the Id is available here to return
        // once CreateAsync has stored the role.
        return new JsonResult(new { 
            id = role.Id
        });
    }

    [HttpGet("ManagePermissions")]
    public async Task<IActionResult> ManagePermissions(string roleID) {
        var role = await roleManager.FindByIdAsync(roleID);
        if (role == null) 
            return NotFound(Response.Error("해당 역할을 찾을 수 없습니다."));

        var claims = await roleManager.GetClaimsAsync(role);

        return View(new PermissionsFormViewModel { 
            RoleID = roleID,
            Permissions = claims
                .Where(claim => claim.Type == DatabaseHelper.USER_PERMISSION_CLAIM)
                .Select(claim => claim.Value)
                .ToList()
        });
    }

    [HttpPost("ManagePermissions")]
    public async Task<IActionResult> ManagePermissions(PermissionsFormViewModel request) {
        if (request.RoleID == null)
            return NotFound(Response.Error("역할을 찾을 수 없습니다."));

        var role = await roleManager.FindByIdAsync(request.RoleID);
        if (role == null) 
            return NotFound(Response.Error("해당 역할을 찾을 수 없습니다."));

        var claims = await roleManager.GetClaimsAsync(role);
        // Every claim on the role is removed, whatever its type, not only permission claims;
        // ToArray takes a snapshot of the list before the removals start.
        foreach(var claim in claims.ToArray()) {
            await roleManager.RemoveClaimAsync(role, claim);
        }

        // A null list leaves the role with no claims at all and still reports success.
        if (request.Permissions == null) return Ok(Response.Success("해당 역할의 권한을 다시 설정했습니다!"));

        foreach(var permission in request.Permissions) {
            await roleManager.AddClaimAsync(role, new global::System.Security.Claims.Claim(DatabaseHelper.USER_PERMISSION_CLAIM, permission));
        }

        return Ok(Response.Success("해당 역할의 권한을 다시 설정했습니다!"));
    }
}
