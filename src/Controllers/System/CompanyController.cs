/*
 * Reads and edits the company profile kept in the company table. Index runs SELECT * through
 * conn.Query and copies the Intro, Address and Description values into a CompanyForm when they are
 * present. Save issues one UPDATE for each non-null field. These updates have no WHERE clause, so
 * they set the column on every row of the table, and a table with no rows stays empty.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using belmerel.Models;

namespace belmerel.Controllers.System {
    [Authorize]
    [Route( "System" )]
    public class CompanyController: Controller {
        [HttpGet( "Company/Error" )]
        [ResponseCache( Duration = 0, Location = ResponseCacheLocation.None, NoStore = true )]
        public IActionResult Error() {
            return View( "Company", new Models.ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier } );
        }

        [HttpGet( "Company" )]
        public IActionResult Index() {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            // The result is looked up by column name, so a missing column leaves the matching form
            // field null.
            var rows = conn.Query( @"SELECT * FROM company" );
            conn.Close();
            conn.Dispose();
            // When no row comes back, an empty form is shown.
            if ( rows.Count < 1 )
                return View( "Company", new CompanyForm() );
            CompanyForm form = new CompanyForm();
            string? _value;
            if ( rows.TryGetValue( "Intro", out _value ) )
                form.Intro = _value;
            if ( rows.TryGetValue( "Address", out _value ) )
                form.CompanyAddress = _value;
            if ( rows.TryGetValue( "Description", out _value ) )
                form.Description = _value;
            return View( "Company", form );
        }

        [HttpPost( "Company" )]
        public IActionResult Save(CompanyForm request) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            // A null field is skipped and keeps its stored value. Each field that is set gets its
            // own prepared command.
            if ( request.Intro != null ) {
                using var exec = conn.CreateCommand();
                exec.CommandText = "UPDATE company SET Intro = $Intro";
                exec.Parameters.Add( database.NewParam( "Intro", request.Intro ) );
                exec.Prepare();
                exec.ExecuteNonQuery();
            }
            // The form's CompanyAddress is saved to the Address column.
            if ( request.CompanyAddress != null ) {
                using var exec = conn.CreateCommand();
                exec.CommandText = "UPDATE company SET Address = $Address";
                exec.Parameters.Add( database.NewParam( "Address", request.CompanyAddress ) );
                exec.Prepare();
                exec.ExecuteNonQuery();
            }
            if ( request.Description != null ) {
                using var exec = conn.CreateCommand();
                exec.CommandText = "UPDATE company SET Description = $Description";
                exec.Parameters.Add( database.NewParam( "Description", request.Description ) );
                exec.Prepare();
                exec.ExecuteNonQuery();
            }
            conn.Close();
            conn.Dispose();
            return RedirectToAction( "Index" );
        }
    }
}
