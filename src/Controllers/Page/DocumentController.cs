/*
 * Lists, creates, checks, updates and deletes rows of the document table for signed-in users under
 * the Page/Document routes. Index reads one page through Database.DocumentSearch and works out the
 * page count from DocumentCount, and both receive the current request. Each write action opens its
 * own connection from Database.Connect, binds named $ parameters made by NewParam and then
 * redirects to Index. The model's Subject is stored in the Title column. Edit only checks that the
 * id exists and passes the id itself to the edit view.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using belmerel.Models;
using belmerel.Models.Page;

namespace belmerel.Controllers.Page {
    [Authorize]
    [Route( "Page" )]
    public class DocumentController: Controller {
        [Route( "Document/Error" )]
        [ResponseCache( Duration = 0, Location = ResponseCacheLocation.None, NoStore = true )]
        public IActionResult Error() {
            return View( "Error", new Models.ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier } );
        }

        [HttpGet( "Document" )]
        public IActionResult Index([FromQuery] int page = 1) {
            Database database = new Database( HttpContext, false );
            // The rows are sorted by id in ascending order. The page number goes to DocumentSearch
            // exactly as it was posted, so a value of 0 or below is not corrected here.
            using var reader = database.DocumentSearch( HttpContext.Request, page, "id", "asc" );
            List<Document> rows = new List<Document>();
            // Columns are read by position (0 id, 1 subject, 2 version, 3 content, 4 creation
            // time), so the search must return them in that order.
            while ( reader.Read() ) {
                Document row = new Document();
                row.ID = reader.GetInt32( 0 );
                row.Subject = reader.GetString( 1 );
                row.Version = reader.GetString( 2 );
                row.Content = reader.GetString( 3 );
                row.CreatedAt = reader.GetDateTime( 4 );
                rows.Add( row );
            }
            ViewBag.page = page;
            // This is a ceiling division with a floor of 1. If PageSize were 10, 21 rows would
            // give (21 + 9) / 10 = 3 pages, and 0 rows would give 0, which Math.Max raises to 1.
            ViewBag.total_page = Math.Max( ( (int)database.DocumentCount( HttpContext.Request ) + Database.PageSize - 1 ) / Database.PageSize, 1 );
            return View( "Document", rows );
        }

        [HttpGet( "Document/Write" )]
        public IActionResult Write() {
            return View( "DocumentWrite" );
        }

        [HttpPost( "Document/Create" )]
        public async Task<IActionResult> Create(Document request) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            // The posted Subject is written to the Title column. Every value is bound as a
            // parameter and is never pasted into the SQL text.
            exec.CommandText = "INSERT INTO document ( Title,Version,Content ) VALUES( $Title,$Version,$Content )";
            exec.Parameters.Add( database.NewParam( "Title", request.Subject ) );
            exec.Parameters.Add( database.NewParam( "Version", request.Version ) );
            exec.Parameters.Add( database.NewParam( "Content", request.Content ) );
            exec.Prepare();
            await exec.ExecuteNonQueryAsync();
            // The connection is closed before the redirect, and the using declaration disposes it
            // once more when the method ends.
            conn.Close();
            conn.Dispose();
            return RedirectToAction( "Index" );
        }

        [HttpGet( "Document/{id}/Edit" )]
        public async Task<IActionResult> Edit(int id) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            exec.CommandText = "SELECT * FROM document WHERE id = $id";
            exec.Parameters.Add( database.NewParam( "id", id.ToString() ) );
            // Only HasRows is consulted, and no row is read. The reader is disposed before the
            // connection is closed.
            var reader = await exec.ExecuteReaderAsync();
            bool found = reader.HasRows;
            reader.Dispose();
            conn.Close();
            conn.Dispose();
            // An unknown id redirects to this controller's Error action at Page/Document/Error.
            if ( !found )
                return RedirectToAction( "Error" );
            // The edit view's model is only the id, not the stored row.
            return View( "DocumentEdit", id );
        }

        [HttpPost( "Document/Update" )]
        public async Task<IActionResult> Update(Document request) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            string _set = "Title = $Title,Version = $Version,Content = $Content";
            // Only the fixed SET text is formatted into the statement, and all values are
            // parameters. An ID that matches no row updates nothing, and the action still
            // redirects.
            exec.CommandText = string.Format( "UPDATE document SET {0} WHERE id = $ID", _set );
            exec.Parameters.Add( database.NewParam( "Title", request.Subject ) );
            exec.Parameters.Add( database.NewParam( "Version", request.Version ) );
            exec.Parameters.Add( database.NewParam( "Content", request.Content ) );
            exec.Parameters.Add( database.NewParam( "ID", request.ID.ToString() ) );
            await exec.ExecuteNonQueryAsync();
            conn.Close();
            conn.Dispose();
            return RedirectToAction( "Index" );
        }

        /// <summary>
        /// Deletion takes a form post with the anti-forgery token, so following or prefetching a link removes nothing.
        /// </summary>
        [HttpPost( "Document/{id}/Delete" )]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            // An id that matches no row deletes nothing, and the redirect still happens.
            exec.CommandText = "DELETE FROM document WHERE id = $id";
            exec.Parameters.Add( database.NewParam( "id", id.ToString() ) );
            await exec.ExecuteNonQueryAsync();
            conn.Close();
            conn.Dispose();
            return RedirectToAction( "Index" );            
        }
    }
}
