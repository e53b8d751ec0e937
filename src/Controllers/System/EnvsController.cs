/*
 * Shows the process environment variables SITE, CONFIG, DB, POOL and LOG on the Envs view, and an
 * unset variable appears as null. Error renders the same view with an ErrorViewModel.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using belmerel.Models;

namespace belmerel.Controllers.System {
    [Authorize]
    [Route( "System" )]
    public class EnvsController: Controller {
        [HttpGet( "Envs/Error" )]
        [ResponseCache( Duration = 0, Location = ResponseCacheLocation.None, NoStore = true )]
        public IActionResult Error() {
            return View( "Envs", new Models.ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier } );
        }

        [HttpGet( "Envs" )]
        public IActionResult Index() {
            // The global:: prefix is needed because the enclosing namespace
            // belmerel.Controllers.System hides the top-level System namespace.
            ViewData[ "env_site" ] = global::System.Environment.GetEnvironmentVariable("SITE");
            ViewData[ "env_config" ] = global::System.Environment.GetEnvironmentVariable("CONFIG");
            ViewData[ "env_db" ] = global::System.Environment.GetEnvironmentVariable("DB");
            ViewData[ "env_pool" ] = global::System.Environment.GetEnvironmentVariable("POOL");
            ViewData[ "env_log" ] = global::System.Environment.GetEnvironmentVariable("LOG");
            return View( "Envs" );
        }
    }
}
