/*
 * Shows FAQ categories and adds new ones under Page/Faq. Index reads every category through
 * Database.FaqCategorySearch without paging and maps the columns by position (id, name, creation
 * time). Save receives a form-bound list and inserts one category row for each entry that has a
 * Subject. It reuses one prepared command and changes only the $Name value between executions.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using belmerel.Models;

namespace belmerel.Controllers.Page.Faq {
    [Authorize]
    [Route( "Page" )]
    public class CategoryController: Controller {
        [Route( "Faq/Error" )]
        [ResponseCache( Duration = 0, Location = ResponseCacheLocation.None, NoStore = true )]
        public IActionResult Error() {
            return View( "Error", new Models.ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier } );
        }

        [HttpGet( "Faq" )]
        public IActionResult Index() {
            Database database = new Database( HttpContext, false );
            using var reader = database.FaqCategorySearch();
            List<Models.Page.Faq.FaqCategory> rows = new List<Models.Page.Faq.FaqCategory>();
            while ( reader.Read() ) {
                Models.Page.Faq.FaqCategory row = new Models.Page.Faq.FaqCategory();
                row.ID = reader.GetInt32( 0 );
                row.Subject = reader.GetString( 1 );
                row.CreatedAt = reader.GetDateTime( 2 );
                rows.Add( row );
            }
            return View( "Faq", rows );
        }

        [HttpPost( "Faq" )]
        public async Task<IActionResult> Save([FromForm] List<Models.Page.Faq.FaqCategory> request) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            exec.CommandText = "INSERT INTO category ( Name ) VALUES( $Name )";
            // The parameter is created without a value. The lookup by "$Name" inside the loop
            // depends on NewParam having given it that $-prefixed name.
            exec.Parameters.Add( database.NewParam( "Name" ) );
            exec.Prepare();
            foreach( var row in request ) {
                // Entries whose Subject is null are skipped, and by default MVC binds an empty
                // text field as null, so blank rows add nothing. An empty list inserts no rows and
                // still redirects.
                if ( row.Subject == null ) continue;
                exec.Parameters[ "$Name" ].Value = row.Subject;
                await exec.ExecuteNonQueryAsync();
            }
            conn.Close();
            conn.Dispose();
            return RedirectToAction( "Index" );
        }
    }
}
