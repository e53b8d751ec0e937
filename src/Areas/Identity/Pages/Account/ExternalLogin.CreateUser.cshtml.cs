/*
 * Builds the user for an external sign-in, carrying only the e-mail entered in Input.
 */
using belmerel.Models.Interfaces;

namespace belmerel.Areas.Identity.Pages.Account
{
    public partial class ExternalLoginModel
    {
        private IUser CreateUser() => new() { Email = Input.Email };
    }
}
