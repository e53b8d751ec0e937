/*
 * Reads and saves the Title, Description and Keyword kept in the register table. Index runs SELECT
 * * and passes the result to the RegisterForm constructor, or shows a blank form when there is no
 * row. Save runs a separate UPDATE for each field that is not null, and without a WHERE clause
 * each one sets that column on every register row. It then redirects to Index.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using belmerel.Models;

namespace belmerel.Controllers.System {
    [Authorize]
    [Route( "System" )]
    public class RegisterController: Controller {
        [HttpGet( "Register/Error" )]
        [ResponseCache( Duration = 0, Location = ResponseCacheLocation.None, NoStore = true )]
        public IActionResult Error() {
            return View( "Register", new Models.ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier } );
        }

        [HttpGet( "Register" )]
        public IActionResult Index() {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            var rows = conn.Query( @"SELECT * FROM register" );
            conn.Close();
            conn.Dispose();
            // An empty result gives a blank form, so the RegisterForm constructor only ever
            // receives a result that has rows.
            if ( rows.Count < 1 )
                return View( "Register", new RegisterForm() );
            return View( "Register", new RegisterForm( rows ) );
        }

        [HttpPost( "Register" )]
        public IActionResult Save(RegisterForm request) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            // A null field is skipped and keeps its stored value. Each field that is set gets its
            // own prepared command on the same open connection.
            if ( request.Title != null ) {
                using var exec = conn.CreateCommand();
                exec.CommandText = "UPDATE register SET Title = $Title";
                exec.Parameters.Add( database.NewParam( "Title", request.Title ) );
                exec.Prepare();
                exec.ExecuteNonQuery();
            }
            if ( request.Description != null ) {
                using var exec = conn.CreateCommand();
                exec.CommandText = "UPDATE register SET Description = $Description";
                exec.Parameters.Add( database.NewParam( "Description", request.Description ) );
                exec.Prepare();
                exec.ExecuteNonQuery();
            }
            if ( request.Keyword != null ) {
                using var exec = conn.CreateCommand();
                exec.CommandText = "UPDATE register SET Keyword = $Keyword";
                exec.Parameters.Add( database.NewParam( "Keyword", request.Keyword ) );
                exec.Prepare();
                exec.ExecuteNonQuery();
            }
            conn.Close();
            conn.Dispose();
            return RedirectToAction( "Index" );
        }
    }
}
