/*
 * Handles the link a user follows to confirm an email address. It loads the user by id, turns the
 * Base64Url code back into the Identity token and asks UserManager to confirm it. A confirmed
 * account that is still locked out triggers a notification email instead of a plain finish. Every
 * outcome ends in a redirect rather than a rendered page.
 */
using System.Text;
using belmerel.Models.Interfaces;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.UI.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.WebUtilities;

namespace belmerel.Areas.Identity.Pages.Account
{
    public class ConfirmEmailModel : PageModel
    {
        private readonly UserManager<IUser> _userManager;
        private readonly IEmailSender _emailSender;

        public ConfirmEmailModel(UserManager<IUser> userManager, IEmailSender emailSender)
        {
            _userManager = userManager;
            _emailSender = emailSender;
        }

        [TempData]
        public string StatusMessage { get; set; }

        public async Task<IActionResult> OnGetAsync(string userId, string code)
        {
            // If either query value is missing, the visitor is sent home without touching the user
            // store.
            if (userId == null || code == null)
            {
                return RedirectToPage("/Index");
            }

            // FindByIdAsync returns null for an unknown id, which becomes a 404 just below.
            var user = await _userManager.FindByIdAsync(userId);

            if (user == null)
            {
                return NotFound($"Unable to load user with ID '{userId}'.");
            }

            // Reverses the UTF-8 plus Base64Url encoding used when the link was built, as in the
            // external-login confirmation step; a malformed code makes the decoder throw.
            code = Encoding.UTF8.GetString(WebEncoders.Base64UrlDecode(code));

            var result = await _userManager.ConfirmEmailAsync(user, code);

            // Lockout is checked only after a successful confirmation, and the user stays locked
            // out. A support mailbox is sent the user's email, the UTC time and whatever
            // StatusMessage holds in TempData.
            if (result.Succeeded && await _userManager.IsLockedOutAsync(user))
            {
                var emailBody = $@"
                <h1>Заявка на Подтверждение электронной почты</h1>                     
                <p><strong>Электронная почта:</strong> {user.Email}</p>
                <p><strong>Дата:</strong> {DateTime.UtcNow}</p>
                <p>Сообщение: {StatusMessage}</p>
                ";
                
                await _emailSender.SendEmailAsync("support@portal.example", $"{user.Email} подать заявку на активацию электронной почты.", emailBody);
                
                return RedirectToPage("/Index");
            }

            // An invalid token makes ConfirmEmailAsync fail, and that failure goes to the error
            // page.
            return RedirectToPage(result.Succeeded ? "/Index" : "/Error");
        }
    }
}
