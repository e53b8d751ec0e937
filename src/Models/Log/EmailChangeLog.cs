/*
 * Records one member's email address change per row, with the old and new addresses and the time
 * it was stored. The required members make every initializer set both addresses and the timestamp.
 * The MemberID index serves lookups of one member's changes.
 */
using System;

using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using belmerel.Models.Account;

namespace belmerel.Models.Log
{
    /// <summary>
    /// 로그 관리 (Log) - 이메일 변경 기록
    /// </summary>
    [Table("EmailChangeLog")]
    [Comment("이메일 변경 내역")]
    [Index(nameof(MemberID), Name = "IX_EmailChangeLog_MemberID")]
    public class EmailChangeLog
    {
        [Key]
        [Comment("PK")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("PK")]
        public int ID { get; set; }

        [ForeignKey("MemberID")]
        [Comment("회원 ID")]
        [DisplayName("회원 ID")]
        public int MemberID { get; set; }

        /// <summary>
        /// MaxLength sets both the column length and the validation limit, so a 41-character
        /// address fails validation.
        /// </summary>
        [MaxLength(40)]
        [Comment("이전 이메일")]
        [DisplayName("이전 이메일")]
        public required string BeforeEmail { get; set; }

        [MaxLength(40)]
        [Comment("바꾼 이메일")]
        [DisplayName("바꾼 별이메일명")]
        public required string AfterEmail { get; set; }

        [Comment("등록 일시")]
        [DisplayName("등록 일시")]
        public required DateTime CreatedAt { get; set; }

        /* 관계 */

        public virtual Member Member { get; set; } = null!;
    }
}
