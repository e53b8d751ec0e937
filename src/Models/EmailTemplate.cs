/*
 * Holds the editable mail texts as flat string properties, one title and one content per mail
 * event, so a single admin form can post them all together. Each BindProperty name is the form
 * field key the value is bound from, and each Display name is the label a view shows. A generic
 * Subject and Message pair sits beside the per-event pairs. GetByKey does no lookup and returns
 * the key it is given as a nullable value.
 */
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel.DataAnnotations;

namespace belmerel.Models
{
    public class EmailTemplate
    {
        /// <summary>The mail template that the admin page stores.</summary>
        [Display(Name = "제목"), BindProperty(Name = "subject")]
        public string? Subject { get; set; }

        /// <summary>
        /// Subject and Message are nullable, so a form without these fields leaves them null. The
        /// per-event strings below are declared non-nullable but have no default.
        /// </summary>
        [Display(Name = "내용"), BindProperty(Name = "message")]
        public string? Message { get; set; }

        /// <summary>The subject and content of a templated mail.</summary>
        public static Constants.TemplateKey? GetByKey(Constants.TemplateKey key) => key;

        /// <summary>
        /// The keys of each event pair share a prefix and end in _title or _content, and views must
        /// post these exact keys.
        /// </summary>
        [Display(Name = "회원가입 시 - 제목"), BindProperty(Name = "register_email_form_title")]
        public string RegisterEmailFormTitle { get; set; }

        [Display(Name = "회원가입 시 - 내용"), BindProperty(Name = "register_email_form_content")]
        public string RegisterEmailFormContent { get; set; }

        [Display(Name = "회원가입 완료- 제목"), BindProperty(Name = "registration_email_form_title")]
        public string RegistrationEmailFormTitle { get; set; }

        [Display(Name = "회원가입 완료 - 내용"), BindProperty(Name = "registration_email_form_content")]
        public string RegistrationEmailFormContent { get; set; }

        /// <summary>
        /// Bound from forgot_password keys though the property says ResetPassword, so form markup
        /// has to use the key, not the property name.
        /// </summary>
        [Display(Name = "비밀번호 재설정 - 제목"), BindProperty(Name = "forgot_password_email_form_title")]
        public string ResetPasswordEmailFormTitle { get; set; }

        [Display(Name = "비밀번호 재설정 - 내용"), BindProperty(Name = "forgot_password_email_form_content")]
        public string ResetPasswordEmailFormContent { get; set; }

        [Display(Name = "비밀번호 변경 완료 - 제목"), BindProperty(Name = "changed_password_email_form_title")]
        public string ChangedPasswordEmailFormTitle { get; set; }

        [Display(Name = "비밀번호 변경 완료 - 내용"), BindProperty(Name = "changed_password_email_form_content")]
        public string ChangedPasswordEmailFormContent { get; set; }

        [Display(Name = "회원탈퇴 시- 제목"), BindProperty(Name = "withdraw_email_form_title")]
        public string WithdrawEmailFormTitle { get; set; }

        [Display(Name = "회원탈퇴 시 - 내용"), BindProperty(Name = "withdraw_email_form_content")]
        public string WithdrawEmailFormContent { get; set; }

        [Display(Name = "이메일 변경 시 - 제목"), BindProperty(Name = "email_verify_form_title")]
        public string EmailVerifyFormTitle { get; set; }

        [Display(Name = "이메일 변경 시 - 내용"), BindProperty(Name = "email_verify_form_content")]
        public string EmailVerifyFormContent { get; set; }

        [Display(Name = "이메일 변경 완료 - 제목"), BindProperty(Name = "changed_email_form_title")]
        public string ChangedEmailFormTitle { get; set; }

        [Display(Name = "이메일 변경 완료 - 내용"), BindProperty(Name = "changed_email_form_content")]
        public string ChangedEmailFormContent { get; set; }
    }
}
