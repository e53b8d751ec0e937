/*
 * Entity for stored refresh tokens, indexed on Token for lookup. MemberID and Expires may be null.
 * CreatedAt defaults to the UTC time at which the object is built.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace belmerel.Models.Account
{
    [Table("RefreshToken")]
    [Index(nameof(Token), Name = "IX_RefreshToken_Token")]
    public class RefreshToken
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public int? MemberID { get; set; }

        [MaxLength(256)]
        public string Token { get; set; } = null!;

        public DateTime? Expires { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    }
}
