using belmerel.Models.Interfaces;
using Microsoft.AspNetCore.Identity;

namespace belmerel.Controllers.Director;

public partial class AttachController(UserManager<IUser> userManager)
{
}

public partial class RoleController(RoleManager<IdentityRole> roleManager)
{
}

public partial class UserController(UserManager<IUser> userManager, RoleManager<IdentityRole> roleManager)
{
}
