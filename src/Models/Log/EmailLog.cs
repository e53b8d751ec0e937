/*
 * Holds one outgoing email per row: subject, HTML body, sender, recipient and the requesting IP.
 * Its status starts as Pending, and its processing time stays null until it is set. The Status and
 * MemberID indexes serve lookups by state and by member.
 */
using System;

using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using belmerel.Models.Account;
using belmerel.Constants;

namespace belmerel.Models.Log
{
    [Table("EmailLog")]
    [Index(nameof(MemberID), Name = "IX_EmailLog_MemberID")]
    [Index(nameof(Status), Name = "IX_EmailLog_Status")]
    public class EmailLog
    {
        [Key]
        [Comment("PK")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("PK")]
        public int ID { get; set; }

        /// <summary>
        /// Nullable, so a row can be stored without a member.
        /// </summary>
        [ForeignKey("MemberID")]
        [Comment("회원 ID")]
        [DisplayName("회원 ID")]
        public int? MemberID { get; set; }

        /// <summary>
        /// Declares the column as text of up to 20 characters instead of the numeric column EF Core
        /// maps enums to by default.
        /// </summary>
        [Column(TypeName = "nvarchar(20)")]
        [Comment("처리 여부")]
        [DisplayName("처리 여부")]
        public MailStatus Status { get; set; } = MailStatus.Pending;

        [DataType(DataType.Text)]
        [StringLength(255)]
        [Comment("제목")]
        [DisplayName("제목")]
        public string Subject { get; set; } = null!;

        /// <summary>
        /// Has no length attribute, so unlike the other text fields the body is not capped here.
        /// </summary>
        [DataType(DataType.Html)]
        [Comment("내용")]
        [DisplayName("내용")]
        public string Message { get; set; } = null!;

        [StringLength(120)]
        [Comment("수신 주소")]
        [DisplayName("수신 주소")]
        public string ToAddress { get; set; } = null!;

        [StringLength(60)]
        [Comment("수신자")]
        [DisplayName("수신자")]
        public string ToName { get; set; } = null!;

        [StringLength(120)]
        [Comment("발신 주소")]
        [DisplayName("발신 주소")]
        public string FromAddress { get; set; } = null!;

        [StringLength(60)]
        [Comment("발신자")]
        [DisplayName("발신자")]
        public string FromName { get; set; } = null!;

        /// <summary>
        /// Null means the email has not been processed yet; nothing in this class sets it.
        /// </summary>
        [DataType(DataType.DateTime)]
        [Comment("처리 일시")]
        [DisplayName("처리 일시")]
        public DateTime? ProcessedAt { get; set; }

        /// <summary>
        /// Has no default, so an instance that never sets it keeps DateTime.MinValue.
        /// </summary>
        [DataType(DataType.DateTime)]
        [Comment("등록 일시")]
        [DisplayName("등록 일시")]
        public DateTime CreatedAt { get; set; }

        /// <summary>발송 요청 IP</summary>
        [Comment("발송 요청 IP")]
        [DisplayName("발송 요청 IP")]
        [StringLength(45)]
        public string? SenderIP { get; set; }

        /* 관계 */

        public virtual Member Member { get; set; } = null!;
    }
}
