/*
 * Page model for the Identity area's error page, open to anonymous users and never cached, which
 * exposes a request id for display.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace belmerel.Areas.Identity.Pages;

[AllowAnonymous]
[ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
public class ErrorModel : PageModel
{
    public string? RequestId { get; set; }

    /// <summary>
    /// The id is shown only when one was found.
    /// </summary>
    public bool ShowRequestId => !string.IsNullOrEmpty(RequestId);

    public void OnGet()
    {
        // Prefers the current diagnostic Activity id and falls back to the request's trace
        // identifier.
        RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier;
    }
}
