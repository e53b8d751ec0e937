/*
 * Drives sign-in through an external provider in three steps. A POST challenges the chosen
 * provider, the provider returns to the Callback handler, and if no local account is linked, a
 * confirmation POST creates one. The callback signs in users whose provider login is already
 * linked, sends locked-out users to the lockout page and, for new users, prefills the email from
 * the provider's claims. The confirmation step creates a user named by that email, links the
 * external login and mails a confirmation link. It then either waits for confirmation or signs the
 * user in and updates the login counters.
 */
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Security.Claims;
using System.Text.Encodings.Web;
using belmerel.Models.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.UI.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.WebUtilities;

namespace belmerel.Areas.Identity.Pages.Account
{
    [AllowAnonymous]
    public partial class ExternalLoginModel : PageModel
    {
        private readonly SignInManager<IUser> _signInManager;
        private readonly UserManager<IUser> _userManager;
        private readonly IUserStore<IUser> _userStore;
        private readonly IEmailSender _emailSender;

        public ExternalLoginModel(
            SignInManager<IUser> signInManager,
            UserManager<IUser> userManager,
            IUserStore<IUser> userStore,
            IEmailSender emailSender)
        {
            _signInManager = signInManager;
            _userManager = userManager;
            _userStore = userStore;
            _emailSender = emailSender;
        }

        /// <summary>
        /// Bound only on POST; the callback fills it by hand from the provider's email claim before
        /// rendering.
        /// </summary>
        [BindProperty]
        public InputModel Input { get; set; }

        public string ProviderDisplayName { get; set; }

        public string ReturnUrl { get; set; }

        /// <summary>
        /// Kept in TempData so the message survives the redirect to the login page.
        /// </summary>
        [TempData]
        public string ErrorMessage { get; set; }

        public class InputModel
        {
            [Required]
            [EmailAddress]
            public string Email { get; set; }
        }

        /// <summary>
        /// A direct GET has nothing to process and goes to the login page.
        /// </summary>
        public IActionResult OnGet()
        {
            return RedirectToPage("./Login");
        }

        public IActionResult OnPost(string provider, string returnUrl = null)
        {
            // The callback URL points back at this page's Callback handler and carries returnUrl
            // through the round trip to the provider.
            var redirectUrl = Url.Page("./ExternalLogin", pageHandler: "Callback", values: new { returnUrl });
            // Records the provider and callback URL in the challenge properties; the callback
            // later reads the provider back through GetExternalLoginInfoAsync.
            var properties = _signInManager.ConfigureExternalAuthenticationProperties(provider, redirectUrl);
            // Hands control to the provider's authentication handler, which redirects the browser
            // to the external sign-in.
            return new ChallengeResult(provider, properties);
        }

        public async Task<IActionResult> OnGetCallbackAsync(string returnUrl = null, string remoteError = null)
        {
            // Defaults to the app root when no returnUrl came back from the provider.
            returnUrl ??= Url.Content("~/");
            if (remoteError != null)
            {
                ErrorMessage = $"Error from external provider: {remoteError}";
                return RedirectToPage("./Login", new { returnUrl });
            }
            // Null when no external sign-in result is available, for example when the callback is
            // opened without going through a provider.
            var info = await _signInManager.GetExternalLoginInfoAsync();
            if (info == null)
            {
                ErrorMessage = "Error loading external login information.";
                return RedirectToPage("./Login", new { returnUrl });
            }

            // Succeeds only when this provider key is already linked to a local user. Two-factor
            // checks are bypassed and the cookie is not persistent.
            var result = await _signInManager.ExternalLoginSignInAsync(info.LoginProvider, info.ProviderKey, isPersistent: false, bypassTwoFactor : true);
            if (result.Succeeded)
            {
                // Sends the user to the site root whatever returnUrl holds.
                return Redirect("/");
            }
            if (result.IsLockedOut)
            {
                return RedirectToPage("./Lockout");

            }
            else
            {
                // If the user does not have an account, then ask the user to create an account.
                ReturnUrl = returnUrl;
                ProviderDisplayName = info.ProviderDisplayName;
                // Without an email claim there is no user name to offer, so the request ends with
                // 404 instead of showing the form.
                if (info.Principal.HasClaim(c => c.Type == System.Security.Claims.ClaimTypes.Email))
                {
                    Input = new InputModel
                    {
                        Email = info.Principal.FindFirstValue(System.Security.Claims.ClaimTypes.Email)
                    };
                }
                else
                {
                    return NotFound();
                }
                return Page();
            }
        }

        /// <summary>
        /// Handles the form posted from the callback page, which creates and links a local account.
        /// </summary>
        public async Task<IActionResult> OnPostConfirmationAsync(string returnUrl = null)
        {
            returnUrl ??= Url.Content("~/");
            // Get the information about the user from the external login provider
            var info = await _signInManager.GetExternalLoginInfoAsync();
            // The external sign-in data must still be present, because it supplies the login that
            // gets linked.
            if (info == null)
            {
                ErrorMessage = "Error loading external login information during confirmation.";
                return RedirectToPage("./Login", new { returnUrl });
            }
            if (ModelState.IsValid)
            {
                // CreateUser supplies a fresh user object; nothing is stored until CreateAsync
                // runs.
                var user = CreateUser();

                // The posted email becomes the user name, and the account is created without a
                // password.
                await _userStore.SetUserNameAsync(user, Input.Email, CancellationToken.None);
                var result = await _userManager.CreateAsync(user);
                if (result.Succeeded)
                {
                    // Reuses result so that a linking failure flows into the error loop below like
                    // a creation failure.
                    result = await _userManager.AddLoginAsync(user, info);
                    if (result.Succeeded)
                    {
                        var userId = await _userManager.GetUserIdAsync(user);
                        var code = await _userManager.GenerateEmailConfirmationTokenAsync(user);
                        // Base64Url encoding keeps the token URL-safe; ConfirmEmail decodes it the
                        // same way.
                        code = WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(code));
                        // Builds an absolute link to the Identity area's ConfirmEmail page using
                        // the current request scheme.
                        var callbackUrl = Url.Page(
                                        "/Account/ConfirmEmail",
                                        pageHandler: null,
                                        values: new { area = "Identity", userId, code },
                                        protocol: Request.Scheme);

                        // The link is HTML-encoded before it is placed in the href of the message
                        // body.
                        await _emailSender.SendEmailAsync(Input.Email, "Подтвердите свой электронный адрес",
                            $"Пожалуйста, подтвердите свою учетную запись, нажав здесь<br>: <a href='{HtmlEncoder.Default.Encode(callbackUrl)}'>ссылка</a>;");

                        // If account confirmation is required, we need to show the link if we don't have a real email sender
                        if (_userManager.Options.SignIn.RequireConfirmedAccount)
                        {
                            // When confirmation is required, the user is not signed in and the
                            // login counters below are left untouched.
                            return RedirectToPage("./RegisterConfirmation", new { Email = Input.Email });
                        }

                        // Passes the provider name as the authentication method recorded with the
                        // sign-in.
                        await _signInManager.SignInAsync(user, isPersistent: false, info.LoginProvider);

                        // Login bookkeeping is set in memory here and saved by the UpdateAsync
                        // call that follows.
                        user.LastLoginDate = DateTime.UtcNow;
                        user.LoginCount++;
                        user.UpdatedAt = DateTime.UtcNow;

                        await _userManager.UpdateAsync(user);

                        // LocalRedirect accepts only local URLs, so a returnUrl pointing off-site
                        // is not followed here.
                        return LocalRedirect(returnUrl);
                    }
                }
                // Reached when creation or linking fails; each Identity error is shown as a
                // model-level message.
                foreach (var error in result.Errors)
                {
                    ModelState.AddModelError(string.Empty, error.Description);
                }
            }

            // Restores the values the page needs when it is shown again with errors or invalid
            // input.
            ProviderDisplayName = info.ProviderDisplayName;
            ReturnUrl = returnUrl;
            return Page();
        }
    }
}
