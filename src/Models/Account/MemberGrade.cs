/*
 * Entity for the MemberGrade table. It has a generated identity key, a required name of up to 40
 * characters and an optional icon of up to 255 characters.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace belmerel.Models.Account
{
    [Table("MemberGrade")]
    [Comment("회원 등급")]
    public class MemberGrade
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required]
        [DisplayName("등급 이름")]
        [StringLength(40)]
        public string Name { get; set; } = null!;

        [DisplayName("아이콘")]
        [StringLength(255)]
        public string? Icon { get; set; }
    }
}
