using belmerel.Models.Interfaces;
using Microsoft.AspNetCore.Identity;

namespace belmerel.Controllers.API;

public partial class AccountController(UserManager<IUser> userManager, IHttpContextAccessor contextAccessor,
    Repository.IMemberRepository memberRepository, Services.IMailService mailService)
{
}
