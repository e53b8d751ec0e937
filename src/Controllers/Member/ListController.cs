#pragma warning disable CS1998
using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace belmerel.Controllers.Member;

[Authorize]
[Route("Member")]
public class ListController : Controller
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
    /// The filters come from the query string; the sbyte flags default to 0, and a null search or
    /// gender leaves that filter empty.
    /// </summary>
    [HttpGet("List")]
    public async Task<IActionResult> Index([FromQuery] int page = 1, int perPage = 10,
        byte?       search     = null, string keyword = null,
        string      startAt    = null,
        string      endAt      = null,
        sbyte       tab        = 0,
        sbyte       isEmailVerified = 0,
        sbyte       isAuthCertified = 0,
        Constants.Gender?   gender = null)
    {
        return View();
    }

    [HttpGet("List/Write")]
    public IActionResult Write()
    {
        return View();
    }

    [HttpPost("List/Create")]
    public async Task<IActionResult> Create([FromForm] Models.Account.Member request,
        IFormFile photo, IFormFile icon)
    {
        return Ok(new
        {
            code = 200,
            message = ""
        });
    }

    [HttpGet("List/{id}/Edit")]
    public async Task<IActionResult> Edit(int id)
    {
        return View();
    }

    /// <summary>
    /// Only IsPhotoRemove is marked FromForm; IsIconRemove is bound by default binding rules.
    /// </summary>
    [HttpPost("List/Update")]
    public async Task<IActionResult> Update([FromForm] Models.Account.Member request,
        IFormFile photo, IFormFile icon, [FromForm] bool IsPhotoRemove = false, bool IsIconRemove = false)
    {
        return Ok(new
        {
            code = 200,
            message = ""
        });
    }

    [HttpGet("List/{id}/Delete")]
    public async Task<IActionResult> Delete(int id)
    {
        return Ok(new 
        {
            code = 200,
            message = "",
        });
    }

    [HttpPost("List/Delete")]
    public async Task<IActionResult> Delete([FromForm] int[] ids)
    {
        return Ok(new
        {
            code = 200,
            message = ""
        });
    }

    /// <summary>
    /// The GET shows an approval form with an empty model; the decision is posted to the POST
    /// action of the same name.
    /// </summary>
    [HttpGet("List/{id}/Approve")]
    public async Task<IActionResult> Approve(int id)
    {
        var model = new Models.Account.MemberApprove();
        return View(model);
    }

    [HttpPost("List/Approve")]
    public async Task<IActionResult> Approve([FromForm] Models.Account.MemberApprove request)
    {
        return Ok(new 
        {
            code = 200,
            message = ""
        });
    }
}
