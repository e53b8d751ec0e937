/*
 * Form data for a user. ID, name and email are required, email and phone are format-checked, and
 * Roles holds role strings.
 */
using System.ComponentModel.DataAnnotations;

namespace belmerel.Models.Views
{
    public class UserViewModel
    {
        [Key]
        [Required(ErrorMessage = "ID는 필수 항목입니다.")]
        public string ID { get; set; }

        [Required(ErrorMessage = "이름을 입력해주세요.")]
        public string Name { get; set; }

        [Required]
        [EmailAddress(ErrorMessage = "올바른 이메일 주소를 입력하세요.")]
        public string Email { get; set; }

        /// <summary>
        /// Phone has no Required, and the Phone check accepts null, so an empty phone passes
        /// validation.
        /// </summary>
        [Phone(ErrorMessage = "올바른 전화번호를 입력하세요.")]
        public string Phone { get; set; }

        public IEnumerable<string>? Roles { get; set; }
        /// <summary>The user whose roles are set.</summary>
        public string? User { get; set; }
    }
}
