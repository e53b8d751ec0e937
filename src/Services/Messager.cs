namespace belmerel;

public static class Messager
{
    /// <summary>Sends one mail through the mail service, logged with the requesting client's address.</summary>
    public static async Task SendMessageAsync(HttpContext context, string toAddress, string subject, string message, bool isHtml)
    {
        await new Services.MailService().SendEmailAsync(new Services.SendData(toAddress, subject,
            isHtml ? message : System.Net.WebUtility.HtmlEncode(message)));
    }
}
