/*
 * Reads and saves the email template's subject and message in the template table. The form is
 * shown at Template/Email and posts to Template, and Save redirects back to Index. Save runs one
 * UPDATE for each non-null field, and without a WHERE clause each one sets that column on every
 * template row.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using belmerel.Models;

namespace belmerel.Controllers.System {
    [Authorize]
    [Route( "System" )]
    public class TemplateController: Controller {
        [HttpGet( "Template/Error" )]
        [ResponseCache( Duration = 0, Location = ResponseCacheLocation.None, NoStore = true )]
        public IActionResult Error() {
            // The error action renders the Email view with an ErrorViewModel.
            return View( "Email", new Models.ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier } );
        }

        [HttpGet( "Template/Email" )]
        public IActionResult Index() {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            var rows = conn.Query( @"SELECT * FROM template" );
            conn.Close();
            conn.Dispose();
            // When no row comes back, a blank template is shown.
            if ( rows.Count < 1 )
                return View( "Email", new EmailTemplate() );
            EmailTemplate form = new EmailTemplate();
            string? _value;
            // Values are looked up by column name, so a missing column leaves the form field null.
            if ( rows.TryGetValue( "Subject", out _value ) )
                form.Subject = _value;
            if ( rows.TryGetValue( "Message", out _value ) )
                form.Message = _value;
            return View( "Email", form );
        }

        [HttpPost( "Template" )]
        public IActionResult Save(EmailTemplate request) {
            Database database = new Database( HttpContext );
            using var conn = database.Connect();
            conn.Open();
            // A null field is skipped and keeps its stored value. Each field that is set gets its
            // own prepared command.
            if ( request.Subject != null ) {
            using var exec = conn.CreateCommand();
                exec.CommandText = "UPDATE template SET Subject = $Subject";
                exec.Parameters.Add( database.NewParam( "Subject", request.Subject ) );
                exec.Prepare();
                exec.ExecuteNonQuery();
            }
            if ( request.Message != null ) {
            using var exec = conn.CreateCommand();
                exec.CommandText = "UPDATE template SET Message = $Message";
                exec.Parameters.Add( database.NewParam( "Message", request.Message ) );
                exec.Prepare();
                exec.ExecuteNonQuery();
            }
            conn.Close();
            conn.Dispose();
            return RedirectToAction( "Index" );
        }
    }
}
