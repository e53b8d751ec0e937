/*
 * Sends HTML email over SMTP with MailKit and records each sent message in the EmailLog table. The
 * templated senders fill a stored template by plain text replacement of bracketed placeholders and
 * pass a SendData value to SendEmailAsync. That method reads sender, host, port and credentials
 * from SetupService's cache, connects with STARTTLS, sends, and only then writes the log row. The
 * class also serves ASP.NET Core Identity as its IEmailSender. It wraps the token and code
 * repositories so that each verification attempt is followed by a cleanup of verified and expired
 * rows.
 */
using MailKit.Security;
using Microsoft.EntityFrameworkCore;
using MimeKit;
using belmerel.Data;
using belmerel.Models;
using belmerel.Models.Account;
using belmerel.Models.Log;
using belmerel.Repository;
using belmerel.Constants;
using belmerel.Fluents;

namespace belmerel.Services
{
    /// <summary>
    /// An immutable bundle for one outgoing message; Member, when present, supplies the recipient's
    /// display name and the member ID and name written to the log. A default instance leaves every
    /// property null, and SendEmailAsync rejects a null Subject or ToAddress.
    /// </summary>
    public readonly struct SendData
    {
        public string? ToAddress { get; init; }
        public string? Subject { get; init; }
        public string Message { get; init; }
        public Member? Member { get; init; }

        public SendData(string toAddress, string subject, string message, Member? member = null)
        {
            ToAddress = toAddress;
            Subject = subject;
            Message = message;
            Member = member;
        }
    }
    public class MailService : IMailService, Microsoft.AspNetCore.Identity.UI.Services.IEmailSender
    {
        public async Task SendTemplatedEmailAsync(string toAddress, TemplateKey templateKey, Placeholders placeholder, Member? member = null)
        {
            //1. Template에서 HTML 콘텐츠 읽기
            var template = EmailTemplate.GetByKey(templateKey)
                ?? throw new BaseException(nameof(Services), nameof(SendTemplatedEmailAsync), "Email Template does not exist.", 500);
            var htmlContent = template.Content;

            //2. placeholder가 존재하면 해당 placeholder의 각 key별로 치환.
            foreach (var key in placeholder.Keys)
            {
                // Replace is ordinal and replaces every occurrence, so [nickname] appearing twice
                // is filled twice; keys absent from the template are ignored, and a null value
                // removes the placeholder text.
                htmlContent = htmlContent.Replace(key, placeholder[key]);
            }
            //3. 치환된 Message로 Email 전송
            await SendEmailAsync(new SendData(toAddress, template.Subject, htmlContent, member));
        }
        public async Task SendEmailAsync(SendData sendData)
        {
            var emailMessage = new MimeMessage();

            // The SMTP login user doubles as the From address, while the sender display name may
            // be null.
            var senderAddress = new SetupService().GetConfig("smtp:auth:user")
                        ?? throw new BaseException(nameof(Services), nameof(SendEmailAsync), "The authentication user for SMTP does not exist.", 500);

            var senderName = new SetupService().GetConfig("mail:sender:name");
            emailMessage.From.Add(new MailboxAddress(senderName, senderAddress));

            if (sendData.Subject == null)
            {
                throw new BaseException(nameof(Services), nameof(SendEmailAsync), "Email SendData must contain subject.", 500);
            }

            if (sendData.ToAddress == null)
            {
                throw new BaseException(nameof(Services), nameof(SendEmailAsync), "Email SendData must contain receiver's email address.",
                                            500);
            }

            // A missing member or name gives an empty display name, so the mailbox is addressed by
            // email alone.
            emailMessage.To.Add(new MailboxAddress(sendData.Member?.Name ?? "", sendData.ToAddress));
            emailMessage.Subject = sendData.Subject;
            emailMessage.Body = new BodyBuilder { HtmlBody = sendData.Message }.ToMessageBody();

            using var smtpClient = new MailKit.Net.Smtp.SmtpClient();

            var smtpHost = new SetupService().GetConfig("smtp:host");
            // The port entry must hold integer text; if it is missing, the empty fallback makes
            // int.Parse throw a FormatException before any connection is made.
            var smtpPort = int.Parse(new SetupService().GetConfig("smtp:Port") ?? "");
            // STARTTLS upgrades the plain connection after it opens, so the configured port must
            // offer it; the credentials are checked only after connecting.
            await smtpClient.ConnectAsync(smtpHost, smtpPort, SecureSocketOptions.StartTls);

            string? smtpUser = new SetupService().GetConfig("smtp:auth:user");
            string? smtpPass = new SetupService().GetConfig("smtp:auth:pass");

            if (smtpUser == null || smtpPass == null)
            {
                throw new BaseException(nameof(Services), nameof(SendEmailAsync),
                        "SMTP server authentication information is incorrect. Please contact the administrator.", 500);
            }

            await smtpClient.AuthenticateAsync(smtpUser, smtpPass);

            await smtpClient.SendAsync(emailMessage);
            // Passing true sends QUIT before closing.
            await smtpClient.DisconnectAsync(true);

            // The log row is written only after a send completes; any earlier exception leaves no
            // record.
            await SetEmailLogAsync(sendData);
        }

        /// <summary>Identity's mails go out the same way.</summary>
        public Task SendEmailAsync(string email, string subject, string htmlMessage) =>
            SendEmailAsync(new SendData(email, subject, htmlMessage));

        public async Task SetEmailLogAsync(SendData sendData)
        {
            // Messages of up to 20 characters are kept whole, and longer ones are cut to 17
            // characters plus three dots, so each stored excerpt is at most 20 long; a
            // 300-character HTML body becomes its first 17 characters followed by "...". The null
            // branch covers a default SendData.
            string emailMessage = sendData.Message is not null
                ? sendData.Message.Length <= 20
                    ? sendData.Message
                    : sendData.Message.Substring(0, 17) + "..." 
                : "N/A";

            // Status is always Sent because this runs only after a completed send; ToName stays
            // empty unless a member is attached.
            var log = new EmailLog
            {
                ToAddress = sendData.ToAddress!,
                ToName = string.Empty,
                FromAddress = new SetupService().GetConfig("smtp:auth:user") ?? string.Empty,
                FromName = new SetupService().GetConfig("mail:sender:name") ?? string.Empty,
                Status = MailStatus.Sent,
                Subject = sendData.Subject!,
                Message = emailMessage,
                CreatedAt = DateTime.Now,
                ProcessedAt = DateTime.Now,
                SenderIP = Globals.SenderIP ?? "Unknown"
            };
            if (sendData.Member is not null)
            {
                log.MemberID = sendData.Member.ID;
                log.ToName = sendData.Member.Name ?? "Unknown";
            }

            using var context = ContextFactory.Create;
            
            context.EmailLog.Add(log);
            await context.SaveChangesAsync();
        }
        
        public async Task<EmailVerifyToken?> VerifyTokenAsync(string token, VerificationType type)
        {
            var tokenRepo = new EmailVerifyTokenRepository();
            var result = await tokenRepo.ValidateTokenAsync(token, type);
            
            // The cleanup runs after validation and also deletes verified rows, so a token
            // accepted by this call is removed from the table at once; the returned entity comes
            // from a context that is already closed.
            await tokenRepo.CleanupExpiredTokensAsync();
            return result;
        }
        
        public async Task<bool> VerifyCodeAsync(string email, string code, VerificationType type)
        {
            var codeRepo = new EmailVerifyNumberRepository();
            var result = await codeRepo.ValidateCodeAsync(email, code, type);

            // As with tokens, the code just accepted is deleted by this cleanup, so it cannot be
            // matched again.
            await codeRepo.CleanupExpiredCodesAsync();
            return result;
        }

        public async Task SendRegisterEmailAsync(Member member)
        {
            string emailLink = HyperLinkFactory.Create(HyperLinkType.Verification, Email: member.Email);
            // The expiry shown in the mail must be whole minutes, so 30 becomes 30m; a missing
            // entry throws BaseException, and non-integer text makes int.Parse throw.
            string expire = int.Parse(new SetupService().GetConfig("jwt:idpwdExpiration")
                            ?? throw new BaseException(nameof(MailService), nameof(SendRegisterEmailAsync),
                                    "Identification & Password Expire time doesn't exist.", 500)).ToString() + "m";
            
            await this.SendTemplatedEmailAsync(member.Email, TemplateKey.RegisterWelcome, new Placeholders().Add("[link]", emailLink)
                                                                                                             .Add("[nickname]", member.Name).
                                                                                                             Add("[expire]", expire));
        }
        
        public async Task SendRegistrationEmailAsync(Member member)
        {
            // Members registered by any other method receive nothing from this call.
            if (member.RegistrationMethod == RegistrationMethod.EmailVerification)
            {
                await SendRegisterEmailAsync(member);
            }
        }

        public async Task SendForgotPasswordEmailAsync(Member member)
        {
            string emailLink = HyperLinkFactory.Create(HyperLinkType.Verification, Email: member.Email);
            string expire = int.Parse(new SetupService().GetConfig("jwt:idpwdExpiration")
                            ?? throw new BaseException(nameof(MailService), nameof(SendForgotPasswordEmailAsync),
                                    "Identification & Password Expire time doesn't exist.", 500)).ToString() + "m";
            
            await this.SendTemplatedEmailAsync(member.Email, TemplateKey.ForgotPassword, new Placeholders().Add("[link]", emailLink)
                                                                                                              .Add("[nickname]", member.Name).
                                                                                                              Add("[expire]", expire));
        }
        
        public async Task SendChangedPasswordEmailAsync(Member member)
        {
            await this.SendTemplatedEmailAsync(member.Email, TemplateKey.ChangedPassword, new Placeholders().Add("[nickname]", member.Name));
        }

        public async Task SendWithdrawEmailAsync(Member member)
        {
            // The dates use default DateTime formatting for the current culture, and a null
            // DeletedAt or GradeDeadline passes a null value to the placeholder.
            await this.SendTemplatedEmailAsync(member.Email, TemplateKey.WithdrawMemberWarning, new Placeholders().Add("[nickname]", member.Name)
                                                                                                                    .Add("[withdraw_date]", member
                                                                                                                                           .DeletedAt?
                                                                                                                                           .ToString())
                                                                                                                    .Add("[grade_deadline]",
                                                                                                                         member.GradeDeadline
                                                                                                                               ?.ToString()));
        }
        
        public async Task SendEmailVerifyAsync(string email, Member member, AdditionalData? additional = null)
        {
            // The mail goes to the email argument, which may differ from member.Email, and member
            // is passed on so the log records its ID and name.
            string emailLink = HyperLinkFactory.Create(HyperLinkType.Verification, Email: email, AdditionalData: additional);
            string expire = int.Parse(new SetupService().GetConfig("jwt:idpwdExpiration")
                                      ?? throw new BaseException(nameof(Services), nameof(SendEmailVerifyAsync),
                                          "Identification & Password Expire time doesn't exist.", 500)).ToString() + "m";

            await this.SendTemplatedEmailAsync(email, TemplateKey.Verification, new Placeholders().Add("[link]", emailLink)
                                                                                                  .Add("[nickname]", member.Name).
                                                                                                  Add("[expire]", expire), member);
        }

        public async Task SendChangedEmailAsync(Member member)
        {
            await this.SendTemplatedEmailAsync(member.Email, TemplateKey.ChangedEmailNotification, new Placeholders().Add("[nickname]", member.Name));
        }
    }
}
