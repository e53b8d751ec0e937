/*
 * Defines the EF Core entity for the EmailVerifyToken table: a token of up to 256 characters
 * issued to an email address for one VerificationType. Each row also has an expiry time, a
 * verified flag, an optional Code issued with it and an optional JSON text column. The unmapped
 * AdditionalData property gives a typed view of that JSON and goes through DataHelper on every
 * read and write.
 */
using belmerel.Constants;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace belmerel.Models.Account
{
    /// <summary>
    /// As in EmailVerifyNumber, every index covers one column and none is unique, so the schema
    /// allows duplicate tokens for the same email.
    /// </summary>
    [Table("EmailVerifyToken")]
    [Comment("이메일 인증 토큰들")]
    [Index(nameof(Type), Name = "IX_EmailVerifyToken_Type", IsUnique = false)]
    [Index(nameof(Email), Name = "IX_EmailVerifyToken_Email", IsUnique = false)]
    [Index(nameof(Token), Name = "IX_EmailVerifyToken_Token", IsUnique = false)]
    [Index(nameof(IsVerified), Name = "IX_EmailVerifyToken_IsVerified", IsUnique = false)]
    [Index(nameof(Expiration), Name = "IX_EmailVerifyToken_Expiration", IsUnique = false)]
    public class EmailVerifyToken
    {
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
        
        /// <summary>Token</summary>
        [Comment("Token")]
        [MaxLength(256)]
        public required string Token { get; set; } = string.Empty;

        /// <summary>인증 여부</summary>
        [Comment("인증 여부")]
        public bool IsVerified { get; set; }

        /// <summary>만료 일시</summary>
        [Comment("만료 일시")]
        public required DateTime Expiration { get; set; }

        /// <summary>추가 정보</summary>
        [Comment("추가 정보(JSON)")]
        public string? Additional { get; set; }

        /// <summary>함께 발급된 인증 번호</summary>
        [Comment("함께 발급된 인증 번호")]
        [MaxLength(10)]
        public string? Code { get; set; }
        /// <summary>
        /// NotMapped keeps this out of the table, so only the Additional string is persisted.
        /// </summary>
        [NotMapped]
        public AdditionalData AdditionalData
        {
            // This runs on every read and never writes Additional, so changes made to the returned
            // object are saved only when the object is assigned back through the setter.
            get { return DataHelper.DeserializeOrDefault(Additional); }
            set { Additional = DataHelper.Serialize(value); }
        }

        #endregion // General

        #region Logs

        /// <summary>등록 일시</summary>
        [Comment("등록 일시")]
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        
        #endregion // Logs

    }
}
