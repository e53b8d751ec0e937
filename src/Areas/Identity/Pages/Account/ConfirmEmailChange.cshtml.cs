/*
 * Completes an email change from a link carrying the user id, the new address and a
 * Base64Url-encoded token. The token is decoded and passed to ChangeEmailAsync, and then the user
 * name is set to the same address. The sign-in cookie is refreshed so the current session reflects
 * the new values. Missing parameters redirect home and an unknown user yields 404; either Identity
 * failure stores a message in TempData and redirects to the error page.
 */
using System.Text;
using belmerel.Models.Interfaces;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.WebUtilities;

namespace belmerel.Areas.Identity.Pages.Account
{
    public class ConfirmEmailChangeModel : PageModel
    {
        private readonly UserManager<IUser> _userManager;
        private readonly SignInManager<IUser> _signInManager;

        public ConfirmEmailChangeModel(UserManager<IUser> userManager, SignInManager<IUser> signInManager)
        {
            _userManager = userManager;
            _signInManager = signInManager;
        }

        [TempData]
        public string StatusMessage { get; set; }

        public async Task<IActionResult> OnGetAsync(string userId, string email, string code)
        {
            if (userId == null || email == null || code == null)
            {
                return RedirectToPage("/Index");
            }

            var user = await _userManager.FindByIdAsync(userId);
            if (user == null)
            {
                return NotFound($"Unable to load user with ID '{userId}'.");
            }

            // Undoes the Base64Url encoding of the link so ChangeEmailAsync receives the raw
            // token.
            code = Encoding.UTF8.GetString(WebEncoders.Base64UrlDecode(code));
            // ChangeEmailAsync checks the token against this user and the exact new address before
            // storing it.
            var result = await _userManager.ChangeEmailAsync(user, email, code);
            if (!result.Succeeded)
            {
                StatusMessage = "Error changing email.";
                return RedirectToPage("/Error");
            }

            // In our UI email and user name are one and the same, so when we update the email
            // we need to update the user name.
            var setUserNameResult = await _userManager.SetUserNameAsync(user, email);
            if (!setUserNameResult.Succeeded)
            {
                StatusMessage = "Error changing user name.";
                return RedirectToPage("/Error");
            }

            // Reissues the authentication cookie so the claims built at sign-in carry the new
            // email and user name.
            await _signInManager.RefreshSignInAsync(user);
            StatusMessage = "Thank you for confirming your email change.";
            // Renders the page instead of redirecting, so the success message set just above is
            // shown in this response.
            return Page();
        }
    }
}
