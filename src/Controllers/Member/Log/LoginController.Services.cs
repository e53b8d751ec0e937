using belmerel.Models.Interfaces;
using Microsoft.AspNetCore.Identity;

namespace belmerel.Controllers.Member.Log;

public partial class LoginController(UserManager<IUser> userManager)
{
}
