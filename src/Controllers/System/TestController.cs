/*
 * Sends a fixed test email to an address posted from the Test view through
 * Messager.SendMessageAsync, using the current HttpContext, and then redirects back to Index.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using belmerel.Models;

namespace belmerel.Controllers.System {
    [Authorize]
    [Route( "System" )]
    public class TestController: Controller {
        [HttpGet( "Test/Error" )]
        [ResponseCache( Duration = 0, Location = ResponseCacheLocation.None, NoStore = true )]
        public IActionResult Error() {
            return View( "Test", new Models.ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier } );
        }

        [HttpGet( "Test" )]
        public IActionResult Index() {
            return View( "Test" );
        }

        [HttpPost( "Test" )]
        public async Task<IActionResult> Send(string toAddress) {
            // The send is awaited with no catch, so any exception it raises leaves the action
            // before the redirect.
            await Messager.SendMessageAsync( HttpContext, toAddress, "产品测试邮件", "<p>您好</p>\n这是一封产品测试邮件，请忽略。", true );
            return RedirectToAction( "Index" );
        }
    }
}
