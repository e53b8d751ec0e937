/*
 * Reads and saves the page title and description kept in the meta table. Index selects only Title
 * and Description and passes the query result to the MetaForm constructor, or shows an empty form
 * when there is no row. Save runs one UPDATE for each non-null field, and without a WHERE clause
 * each one sets that column on every meta row. The form's MetaDescription is stored in the
 * Description column.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using belmerel.Models;

namespace belmerel.Controllers.System {
    [Authorize]
    [Route( "System" )]
    public class MetaController: Controller {
        [HttpGet( "Meta/Error" )]
        [ResponseCache( Duration = 0, Location = ResponseCacheLocation.None, NoStore = true )]
        public IActionResult Error() {
            return View( "Meta", new Models.ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier } );
        }

        [HttpGet( "Meta" )]
        public IActionResult Index() {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            var rows = conn.Query( @"SELECT Title,Description FROM meta" );
            conn.Close();
            conn.Dispose();
            // An empty result gives a blank form, so the MetaForm constructor only ever receives a
            // result that has rows.
            if ( rows.Count < 1 )
                return View( "Meta", new MetaForm() );
            return View( "Meta", new MetaForm( rows ) );
        }

        [HttpPost( "Meta" )]
        public IActionResult Save(MetaForm request) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            // Null fields are skipped, so a field the form omits keeps its stored value.
            if ( request.Title != null ) {
                using var exec = conn.CreateCommand();
                exec.CommandText = "UPDATE meta SET Title = $Title";
                exec.Parameters.Add( database.NewParam( "Title", request.Title ) );
                exec.Prepare();
                exec.ExecuteNonQuery();
            }
            if ( request.MetaDescription != null ) {
                using var exec = conn.CreateCommand();
                exec.CommandText = "UPDATE meta SET Description = $Description";
                exec.Parameters.Add( database.NewParam( "Description", request.MetaDescription ) );
                exec.Prepare();
                exec.ExecuteNonQuery();
            }
            conn.Close();
            conn.Dispose();
            return RedirectToAction( "Index" );
        }
    }
}
