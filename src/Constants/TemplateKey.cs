/*
 * Fixed email templates exposed as static instances, each holding a name, a subject line and an
 * HTML body with substitution tokens.
 */
namespace belmerel.Constants;

/// <summary>
/// The primary constructor values are copied into get-only properties, so an instance cannot change
/// after it is created.
/// </summary>
public class TemplateKey(string name, string subject, string content)
{
    public string Name { get; } = name;

    public string Subject { get; } = subject;

    public string Content { get; } = content;

    /// <summary>
    /// Only this body uses brace tokens, and they match Placeholders.RegisterEmailForm. The other
    /// templates use square-bracket tokens such as [nickname], [link] and [expire].
    /// </summary>
    public static readonly TemplateKey Register = new("register_email_form", "회원가입 인증번호",
        "<p>{email} 님, 인증번호는 <b>{code}</b> 입니다.</p>");

    /// <summary>
    /// The template names mirror the Placeholders factory names, for example
    /// "registration_email_form" and RegistrationEmailForm.
    /// </summary>
    public static readonly TemplateKey RegisterWelcome = new("registration_email_form", "회원가입을 환영합니다",
        "<p>[nickname] 님, 가입을 환영합니다.</p><p><a href=\"[link]\">[link]</a> 에서 이메일을 인증해주세요. ([expire] 동안 유효)</p>");

    public static readonly TemplateKey ForgotPassword = new("forgot_password_email_form", "비밀번호 재설정",
        "<p>[nickname] 님, <a href=\"[link]\">[link]</a> 에서 비밀번호를 재설정하세요. ([expire] 동안 유효)</p>");

    public static readonly TemplateKey ChangedPassword = new("changed_password_email_form", "비밀번호가 변경되었습니다",
        "<p>[nickname] 님의 비밀번호가 변경되었습니다.</p>");

    public static readonly TemplateKey WithdrawMemberWarning = new("withdraw_email_form", "회원탈퇴 안내",
        "<p>[nickname] 님, [withdraw_date] 에 탈퇴 처리됩니다. 등급 유지 기한: [grade_deadline]</p>");

    public static readonly TemplateKey Verification = new("email_verify_form", "이메일 인증",
        "<p>[nickname] 님, <a href=\"[link]\">[link]</a> 에서 이메일을 인증해주세요. ([expire] 동안 유효)</p>");

    public static readonly TemplateKey ChangedEmailNotification = new("changed_email_form", "이메일이 변경되었습니다",
        "<p>[nickname] 님의 이메일이 변경되었습니다.</p>");
}
