/*
 * Edits site-wide settings that are stored as key/value Config rows. Index, and the response that
 * Save renders again, both build the form from SetupService.GetConfig. Store writes each non-null
 * field through ConfigRepository.Replace and then calls SetupService.RefreshConfigAsync before the
 * values are read back. Settings and Stored must use the same keys, or a saved value will not
 * appear on the form again.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using belmerel.Models;
using belmerel.Repository;
using belmerel.Services;

namespace belmerel.Controllers.System {
    [Authorize]
    [Route( "System" )]
    public class BasicController: Controller {
        [HttpGet( "Basic/Error" )]
        [ResponseCache( Duration = 0, Location = ResponseCacheLocation.None, NoStore = true )]
        public IActionResult Error() {
            // The error action renders the Basic view with an ErrorViewModel.
            return View( "Basic", new Models.ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier } );
        }

        [HttpGet( "Basic" )]
        public IActionResult Index() {
            return View( "Basic", Stored() );
        }

        [HttpPost( "Basic" )]
        public async Task<IActionResult> Save(BasicForm request) {
            // Only a non-null Site_name stores the form and re-renders it; a post without it
            // redirects to Error.
            if ( request.SiteName != null )
                return await Store( request );
            return RedirectToAction( "Error" );
        }

        // The form's fields as Config rows; the SMTP ones under the keys MailService reads.
        private static (string Key, string? Value)[] Settings(BasicForm form) => new (string, string?)[] {
            ( "site:name", form.SiteName ),
            ( "site:rootID", form.RootID ),
            ( "mail:sender:email", form.FromEmail ),
            ( "mail:sender:name", form.FromName ),
            ( "smtp:host", form.SmtpServer ),
            ( "smtp:Port", form.SmtpPort?.ToString() ),
            ( "smtp:enableSSL", form.SmtpEnableSSL == '\0' ? null : form.SmtpEnableSSL.ToString() ),
            ( "smtp:auth:user", form.SmtpUsername ),
            ( "smtp:auth:pass", form.SmtpPassword ),
            ( "site:adminWhiteIPList", form.AdminWhiteIPList ),
            ( "site:frontWhiteIPList", form.FrontWhiteIPList ),
            ( "site:blockAlertTitle", form.BlockAlertTitle ),
            ( "site:blockAlertContent", form.BlockAlertContent ),
            ( "site:isMaintenance", form.IsMaintenance == '\0' ? null : form.IsMaintenance.ToString() ),
            ( "site:maintenanceContent", form.MaintenanceContent ),
        };

        // A field not posted keeps its stored value.
        private async Task<IActionResult> Store(BasicForm request) {
            var repository = new ConfigRepository();
            // Null values are skipped. For example, an empty SmtpPort or a SmtpEnableSSL of '\0'
            // writes nothing under its key. Every written row gets the current local time as
            // CreatedAt.
            foreach ( var (key, value) in Settings( request ) )
                if ( value != null )
                    repository.Replace( new Config { Key = key, Value = value, CreatedAt = DateTime.Now } );
            // The refresh runs after all writes and before Stored reads the settings back.
            await new SetupService().RefreshConfigAsync();
            return View( "Basic", Stored() );
        }

        private static BasicForm Stored() {
            var setup = new SetupService();
            string? Get(string key) => setup.GetConfig( key );
            // A stored port that is not an integer gives null. For the two character fields, only
            // the first character of the stored text is kept ("True" becomes 'T'), and a missing
            // or empty value becomes '\0', which Settings treats as not posted.
            return new BasicForm {
                SiteName = Get( "site:name" ),
                RootID = Get( "site:rootID" ),
                FromEmail = Get( "mail:sender:email" ),
                FromName = Get( "mail:sender:name" ),
                SmtpServer = Get( "smtp:host" ),
                SmtpPort = int.TryParse( Get( "smtp:Port" ), out int port ) ? port : null,
                SmtpEnableSSL = Get( "smtp:enableSSL" )?.FirstOrDefault() ?? '\0',
                SmtpUsername = Get( "smtp:auth:user" ),
                SmtpPassword = Get( "smtp:auth:pass" ),
                AdminWhiteIPList = Get( "site:adminWhiteIPList" ),
                FrontWhiteIPList = Get( "site:frontWhiteIPList" ),
                BlockAlertTitle = Get( "site:blockAlertTitle" ),
                BlockAlertContent = Get( "site:blockAlertContent" ),
                IsMaintenance = Get( "site:isMaintenance" )?.FirstOrDefault() ?? '\0',
                MaintenanceContent = Get( "site:maintenanceContent" ),
            };
        }
    }
}
