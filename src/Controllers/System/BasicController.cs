using System.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using belmerel.Models;

namespace belmerel.Controllers.System {
    [Authorize]
    [Route( "System" )]
    public class BasicController: Controller {
        [HttpGet( "Basic/Error" )]
        [ResponseCache( Duration = 0, Location = ResponseCacheLocation.None, NoStore = true )]
        public IActionResult Error() {
            // Error reuses the Basic view with an ErrorViewModel instead of a dedicated error
            // page.
            return View( "Basic", new Models.ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier } );
        }

        [HttpGet( "Basic" )]
        public IActionResult Index() {
            return View( "Basic" );
        }

        [HttpPost( "Basic" )]
        public IActionResult Save(BasicForm request) {
            // Only a non-null Site_name re-renders the form; a post without it redirects to Error.
            // Nothing is written to storage here.
            if ( request.SiteName != null )
                return View( "Basic" );
            return RedirectToAction( "Error" );
        }
    }
}
