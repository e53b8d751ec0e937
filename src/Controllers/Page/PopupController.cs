/*
 * Lists, creates, checks, updates and deletes rows of the popup table under the Page/Popup routes.
 * Index reads one page through PopupSearch sorted by id in ascending order and returns a PagePopup
 * holding the page number, the rows and a page count from PopupCount. Each write action opens its
 * own connection from Database.Connect, binds $ parameters made by NewParam and redirects to
 * Index. The model's Subject and Content are stored in the Title and Message columns. Deleting one
 * id needs the anti-forgery token, while the list variant removes a posted set of ids in one
 * statement.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using belmerel.Models;
using belmerel.Models.Page;

using System.Text;

namespace belmerel.Controllers.Page {
    [Authorize]
    [Route( "Page" )]
    public class PopupController: Controller {
        [Route( "Popup/Error" )]
        [ResponseCache( Duration = 0, Location = ResponseCacheLocation.None, NoStore = true )]
        public IActionResult Error() {
            return View( "Error", new Models.ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier } );
        }

        [HttpGet( "Popup" )]
        public IActionResult Index([FromQuery] int page = 1) {
            Database database = new Database( HttpContext, false );
            // The page number goes to PopupSearch as posted and is not checked here.
            using var reader = database.PopupSearch( HttpContext.Request, page, "id", "asc" );
            List<Popup> rows = new List<Popup>();
            // Columns are read by position (0 id, 1 title, 2 message, 3 creation time), so the
            // search must return them in that order.
            while ( reader.Read() ) {
                Popup row = new Popup();
                row.ID = reader.GetInt32( 0 );
                row.Subject = reader.GetString( 1 );
                row.Content = reader.GetString( 2 );
                row.CreatedAt = reader.GetDateTime( 3 );
                rows.Add( row );
            }
            // The reader is closed before PopupCount runs the count query.
            reader.Close();
            PagePopup pagePopup = new PagePopup();
            pagePopup.page = page;
            pagePopup.rows = rows;
            var count = database.PopupCount( HttpContext.Request );
            // This is a ceiling division with a floor of 1. If PageSize were 10, 10 rows would
            // give (10 + 9) / 10 = 1 page, 11 rows would give 2, and 0 rows would give 0, which
            // becomes 1.
            int total_page = ( (int)count + Database.PageSize - 1 ) / Database.PageSize;
            if ( total_page < 1 )
                total_page = 1;
            pagePopup.total_page = total_page;
            return View( "Popup", pagePopup );
        }

        [HttpGet( "Popup/Write" )]
        public IActionResult Write() {
            return View( "PopupWrite" );
        }

        [HttpPost( "Popup/Create" )]
        public async Task<IActionResult> Create(Popup request) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            // Subject is written to Title and Content to Message, and both are bound as
            // parameters.
            exec.CommandText = "INSERT INTO popup ( Title,Message ) VALUES( $Title,$Message )";
            exec.Parameters.Add( database.NewParam( "Title", request.Subject ) );
            exec.Parameters.Add( database.NewParam( "Message", request.Content ) );
            exec.Prepare();
            await exec.ExecuteNonQueryAsync();
            conn.Close();
            conn.Dispose();
            return RedirectToAction( "Index" );
        }

        [HttpGet( "Popup/{id}/Edit" )]
        public async Task<IActionResult> Edit(int id) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            exec.CommandText = "SELECT * FROM popup WHERE id = $id";
            exec.Parameters.Add( database.NewParam( "id", id.ToString() ) );
            // Only HasRows is consulted, and no row is read. The reader is disposed before the
            // connection is closed.
            var reader = await exec.ExecuteReaderAsync();
            bool found = reader.HasRows;
            reader.Dispose();
            conn.Close();
            conn.Dispose();
            // An unknown id redirects to Page/Popup/Error.
            if ( !found )
                return RedirectToAction( "Error" );
            // The edit view receives only the id as its model.
            return View( "PopupEdit", id );
        }

        [HttpPost( "Popup/Update" )]
        public async Task<IActionResult> Update(Popup request) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            string _set = "Title = $Title,Message = $Message";
            // Only the fixed SET text is formatted into the statement. An ID that matches no row
            // updates nothing, and the action still redirects.
            exec.CommandText = string.Format( "UPDATE popup SET {0} WHERE id = $ID", _set );
            exec.Parameters.Add( database.NewParam( "Title", request.Subject ) );
            exec.Parameters.Add( database.NewParam( "Message", request.Content ) );
            exec.Parameters.Add( database.NewParam( "ID", request.ID.ToString() ) );
            await exec.ExecuteNonQueryAsync();
            conn.Close();
            conn.Dispose();
            return RedirectToAction( "Index" );
        }

        /// <summary>
        /// A post with the anti-forgery token removes the popup; prefetching or following a link does not.
        /// </summary>
        [HttpPost( "Popup/{id}/Delete" )]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            // An id that matches no row deletes nothing, and the redirect still happens.
            exec.CommandText = "DELETE FROM popup WHERE id = $id";
            exec.Parameters.Add( database.NewParam( "id", id.ToString() ) );
            await exec.ExecuteNonQueryAsync();
            conn.Close();
            conn.Dispose();
            return RedirectToAction( "Index" );            
        }

        [HttpPost( "Popup/Delete" )]
        public async Task<IActionResult> Delete([FromForm] int[] ids) {
            // A null or empty list returns before any connection is opened, so an empty "IN()" is
            // never sent.
            if ( ids == null || ids.Length < 1 )
                return RedirectToAction( "Index" );
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            StringBuilder sb = new StringBuilder();
            // The IN list holds only generated names. For ids [3, 5] the text is "DELETE FROM
            // popup WHERE id IN($id0,$id1)", with id0 = 3 and id1 = 5.
            sb.Append( "DELETE FROM popup WHERE id IN(" );
            int i = 0;
            foreach( var id in ids ) {
                if ( i > 0 )
                    sb.Append( "," );
                sb.AppendFormat( "$id{0}", i );
                exec.Parameters.Add( database.NewParam( "id" + i, id.ToString() ) );
                i++;
            }
            sb.Append( ")" );
            exec.CommandText = sb.ToString();
            await exec.ExecuteNonQueryAsync();
            conn.Close();
            conn.Dispose();
            return RedirectToAction( "Index" );            
        }  
    }
}
