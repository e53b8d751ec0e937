/*
 * Records one member's nickname change per row, with the previous nickname, the new one and the
 * time. Required members force every initializer to set all three. The MemberID index serves
 * lookups of one member's changes.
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
    /// 로그 관리 (Log) - 별명 변경 기록
    /// </summary>
    [Table("NameChangeLog")]
    [Comment("별명 변경 내역")]
    [Index(nameof(MemberID), Name = "IX_NameChangeLog_MemberID")]
    public class NameChangeLog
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
        /// MaxLength(40) bounds both the column and validation, so a 41-character nickname fails.
        /// </summary>
        [MaxLength(40)]
        [Comment("이전 별명")]
        [DisplayName("이전 별명")]
        public required string BeforeName { get; set; }

        [MaxLength(40)]
        [Comment("바꾼 별명")]
        [DisplayName("바꾼 별명")]
        public required string AfterName { get; set; }

        /// <summary>
        /// Because it is required, an initializer that omits it does not compile, so no row is left
        /// at DateTime.MinValue by accident.
        /// </summary>
        [Comment("등록 일시")]
        [DisplayName("등록 일시")]
        public required DateTime CreatedAt { get; set; }

        /* 관계 */

        public virtual Member Member { get; set; } = null!;
    }
}
