/*
 * Defines the EF Core entity for the EmailVerifyNumber table. Each row holds a code of at most 10
 * characters issued to an email address for one VerificationType, along with an expiry time and a
 * verified flag. Every object initializer must set the required members Type, Email, Code and
 * Expiration. CreatedAt is stamped from DateTime.Now, in local time, when the object is
 * constructed rather than when it is saved.
 */
using belmerel.Constants;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace belmerel.Models.Account
{
    /// <summary>
    /// All five indexes cover one column each and none is unique, so several rows can share the
    /// same email or code.
    /// </summary>
    [Table("EmailVerifyNumber")]
    [Comment("이메일 인증 번호들")]
    [Index(nameof(Type), Name = "IX_EmailVerifyNumber_Type", IsUnique = false)]
    [Index(nameof(Email), Name = "IX_EmailVerifyNumber_Email", IsUnique = false)]
    [Index(nameof(Code), Name = "IX_EmailVerifyNumber_Code", IsUnique = false)]
    [Index(nameof(IsVerified), Name = "IX_EmailVerifyNumber_IsVerified", IsUnique = false)]
    [Index(nameof(Expiration), Name = "IX_EmailVerifyNumber_Expiration", IsUnique = false)]
    public class EmailVerifyNumber
    {
        /// <summary>
        /// The database assigns this identity value on insert, so it stays 0 until the row is
        /// saved.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Comment("PK")]
        public int ID { get; set; }

        #region General

        /// <summary>인증 유형</summary>
        [Comment("인증 유형 (이메일 인증 / 비밀번호 재설정)")]
        public required VerificationType Type { get; set; }

        /// <summary>이메일</summary>
        [Comment("이메일")]
        [MaxLength(60)]
        public required string Email { get; set; } = string.Empty;
        
        /// <summary>Code</summary>
        [Comment("Code")]
        [MaxLength(10)]
        public required string Code { get; set; } = string.Empty;
        
        /// <summary>인증 여부</summary>
        [Comment("인증 여부")]
        public bool IsVerified { get; set; }
        
        /// <summary>만료 일시</summary>
        [Comment("만료 일시")]
        public required DateTime Expiration { get; set; }

        #endregion // General

        #region Logs

        /// <summary>등록 일시</summary>
        [Comment("등록 일시")]
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        
        #endregion // Logs

    }
}
