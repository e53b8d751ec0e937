/*
 * Manages FAQ items under Page/Faq/Item. OnActionExecuting runs before every action of this
 * controller and places the full category list in ViewData["categorys"], so any view rendered here
 * can offer the categories. Index reads one page through FaqItemSearch and counts pages with
 * FaqItemCount, and both read the current request. Create, update and delete each open their own
 * connection, bind $ parameters through NewParam and redirect to Index. The model's Question,
 * Description and Answer go into the Title, Description and Content columns. Two Delete overloads
 * are routed apart: one removes a single id and needs the anti-forgery token, and the other
 * removes a posted list of ids with one IN statement.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using belmerel.Models;
using belmerel.Models.Page.Faq;

using System.Text;

namespace belmerel.Controllers.Page.Faq {
    [Authorize]
    [Route( "Page/Faq" )]
    public class ItemController: Controller {
        [Route( "Item/Error" )]
        [ResponseCache( Duration = 0, Location = ResponseCacheLocation.None, NoStore = true )]
        public IActionResult Error() {
            return View( "Error", new Models.ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier } );
        }

        // 重载以在 Action 执行之前为 FaqCategory 预加载数据
        public override void OnActionExecuting( Microsoft.AspNetCore.Mvc.Filters.ActionExecutingContext context ) {
            // The category query runs on every request to this controller, including posts that
            // only redirect afterwards.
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
            // Views must read this exact key, spelled "categorys".
            ViewData["categorys"] = rows;
        }

        [HttpGet( "Item/{categoryID?}" )]
        public IActionResult Index(int? categoryID,[FromQuery] int page = 1) {
            Database database = new Database( HttpContext, false );
            // Columns are read by position: id, category id, question, description, answer, update
            // time, creation time.
            using var reader = database.FaqItemSearch( HttpContext.Request, page );
            List<FaqItem> rows = new List<FaqItem>();
            while ( reader.Read() ) {
                FaqItem row = new FaqItem();
                row.ID = reader.GetInt32( 0 );
                row.CategoryID = reader.GetInt32( 1 );
                row.Question = reader.GetString( 2 );
                row.Description = reader.GetString( 3 );
                row.Answer = reader.GetString( 4 );
                row.UpdatedAt = reader.GetDateTime( 5 );
                row.CreatedAt = reader.GetDateTime( 6 );
                rows.Add( row );
            }
            // The reader is closed before FaqItemCount runs the second query.
            reader.Close();
            PageFaqItem result = new PageFaqItem();
            result.page = page;
            result.rows = rows;
            // The lifted comparison is false for null, so a missing categoryID, 0 or a negative
            // value leaves result.categoryID at its default.
            if ( categoryID > 0 )
                result.categoryID = categoryID.Value;
            var count = database.FaqItemCount( HttpContext.Request );
            // This is a ceiling division raised to at least 1. If PageSize were 20, 41 items would
            // give (41 + 19) / 20 = 3 pages, and 0 items would give 0, which becomes 1.
            int total_page = ( (int)count + Database.PageSize - 1 ) / Database.PageSize;
            if ( total_page < 1 )
                total_page = 1;
            result.total_page = total_page;
            return View( "FaqItem", result );
        }

        [HttpGet( "Item/Write" )]
        public IActionResult Write() {
            return View( "FaqItemWrite" );
        }

        [HttpPost( "Item/Create" )]
        public async Task<IActionResult> Create(FaqItem request) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            // The posted CategoryID is bound as a string produced by ToString, and the same is
            // done with every numeric id in this controller.
            exec.CommandText = "INSERT INTO item ( CategoryID,Title,Description,Content ) VALUES( $CategoryID,$Title,$Description,$Content )";
            exec.Parameters.Add( database.NewParam( "CategoryID", request.CategoryID.ToString() ) );
            exec.Parameters.Add( database.NewParam( "Title", request.Question ) );
            exec.Parameters.Add( database.NewParam( "Description", request.Description ) );
            exec.Parameters.Add( database.NewParam( "Content", request.Answer ) );
            exec.Prepare();
            await exec.ExecuteNonQueryAsync();
            conn.Close();
            conn.Dispose();            
            return RedirectToAction( "Index" );
        }

        [HttpGet( "Item/{id}/Edit" )]
        public async Task<IActionResult> Edit(int id) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            exec.CommandText = "SELECT * FROM item WHERE id = $id";
            exec.Parameters.Add( database.NewParam( "id", id.ToString() ) );
            // Only whether any row exists is tested. The reader is disposed before the connection
            // is closed.
            var reader = await exec.ExecuteReaderAsync();
            bool found = reader.HasRows;
            reader.Dispose();
            conn.Close();
            conn.Dispose();
            // An unknown id redirects to Page/Faq/Item/Error, and an existing id passes only the
            // id to the edit view.
            if ( !found )
                return RedirectToAction( "Error" );
            return View( "FaqItemEdit", id );
        }

        [HttpPost( "Item/Update" )]
        public async Task<IActionResult> Update(FaqItem request) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            string _set = "CategoryID = $CategoryID,Title = $Title,Description = $Description,Content = $Content";
            // Only the fixed SET text is formatted in, and every value is a parameter. An unknown
            // ID updates no row.
            exec.CommandText = string.Format( "UPDATE item SET {0} WHERE id = $ID", _set );
            exec.Parameters.Add( database.NewParam( "CategoryID", request.CategoryID.ToString() ) );
            exec.Parameters.Add( database.NewParam( "Title", request.Question ) );
            exec.Parameters.Add( database.NewParam( "Description", request.Description ) );
            exec.Parameters.Add( database.NewParam( "Content", request.Answer ) );
            exec.Parameters.Add( database.NewParam( "ID", request.ID.ToString() ) );
            exec.Prepare();
            await exec.ExecuteNonQueryAsync();
            conn.Close();
            conn.Dispose();            
            return RedirectToAction( "Index" );
        }

        /// <summary>
        /// A post with the anti-forgery token deletes the item; following or prefetching a link does not.
        /// </summary>
        [HttpPost( "Item/{id}/Delete" )]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            // An id that matches no row deletes nothing, and the redirect still happens.
            exec.CommandText = "DELETE FROM item WHERE id = $id";
            exec.Parameters.Add( database.NewParam( "id", id.ToString() ) );
            await exec.ExecuteNonQueryAsync();
            conn.Close();
            conn.Dispose();
            return RedirectToAction( "Index" );            
        }

        [HttpPost( "Item/Delete" )]
        public async Task<IActionResult> Delete([FromForm] int[] ids) {
            // A null or empty list returns before any connection is opened, so no empty "IN()"
            // clause is ever built.
            if ( ids == null || ids.Length < 1 )
                return RedirectToAction( "Index" );
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            using var exec = conn.CreateCommand();
            // The statement text contains only generated parameter names and no posted values.
            StringBuilder sb = new StringBuilder();
            sb.Append( "DELETE FROM item WHERE id IN(" );
            int i = 0;
            foreach( var id in ids ) {
                if ( i > 0 )
                    sb.Append( "," );
                // Placeholders are numbered from 0. For ids [7, 9, 12] the text becomes "DELETE
                // FROM item WHERE id IN($id0,$id1,$id2)".
                sb.AppendFormat( "$id{0}", i );
                // Each placeholder gets its own parameter with the same index, so id0 = 7, id1 = 9
                // and id2 = 12.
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
