/*
 * Stores one login attempt per row, whether it succeeded or not. Each row keeps the account name
 * tried, a failure reason, the request and referring URLs, the client IP, the user agent and the
 * time. No index is declared on this table.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;

using belmerel.Models.Account;

using Microsoft.EntityFrameworkCore;

namespace belmerel.Models.Log
{
    /// <summary>
    /// 로그관리 (Log) - 로그인 기록
    /// </summary>
    [Table("LoginLog")]
    [Comment("로그인 기록")]
    public class LoginLog
    {
        [Key]
        [Comment("PK")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        /// <summary>
        /// Nullable, so an attempt can be logged without linking it to a member.
        /// </summary>
        [Comment("회원 ID")]
        [ForeignKey("MemberID")]
        public int? MemberID { get; set; }

        [Comment("로그인 성공 여부 (0: 실패, 1: 성공)")]
        public bool Success { get; set; }

        [Comment("로그인 시도한 계정")]
        [StringLength(120)]
        public string? Account { get; set; }

        [Comment("실패 이유")]
        [StringLength(255)]
        public string? Reason { get; set; }

        /// <summary>
        /// Has no length attribute, so unlike Url it is not capped here.
        /// </summary>
        [Comment("이전 페이지 주소")]
        public string? Referer { get; set; }

        [Comment("요청 주소")]
        [StringLength(500)]
        public string? Url { get; set; }

        /// <summary>
        /// 45 characters fits any IPv4, IPv6 or IPv4-mapped IPv6 address.
        /// </summary>
        [Comment("IP Address")]
        [StringLength(45)]
        public string? IpAddress { get; set; }

        [Comment("User Agent")]
        [StringLength(512)]
        public string? UserAgent { get; set; }

        /// <summary>
        /// Has no default; an unset value is DateTime.MinValue.
        /// </summary>
        [Comment("등록 일시")]
        public DateTime CreatedAt { get; set; }

        /* 관계 */

        public virtual Member Member { get; set; } = null!;
    }
}
