/*
 * Defines the EF Core entity for the MemberApprove table, which stores one member's consent and
 * receive choices as four boolean flags: SMS, email, notes and disclosure of investment status.
 * MemberID is both the primary key and the foreign key to Member, so each member has at most one
 * row.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace belmerel.Models.Account
{
    /// <summary>
    /// The bool flags default to false when they are not set. Member is initialised with null! and
    /// so stays null until EF Core loads it or code assigns it.
    /// </summary>
    [Table("MemberApprove")]
    [Comment("회원 동의 및 수신 여부")]
    public class MemberApprove
    {
        #region 관계형

        /// <summary>회원 정보 FK</summary>
        [ForeignKey("MemberID")]
        public virtual Member Member { get; set; } = null!;

        #endregion // 관계형

        #region General Info

        /// <summary>회원 ID</summary>
        [Key]
        [DisplayName("회원 ID")]
        [Comment("회원 ID")]
        public int MemberID { get; set; }

        /// <summary>SMS 수신 여부</summary>
        [DisplayName("SMS 수신 여부")]
        [Comment("SMS 수신 여부")]
        public bool IsReceiveSMS { get; set; }

        /// <summary>E-MAIL 수신 여부</summary>
        [DisplayName("E-MAIL 수신 여부")]
        [Comment("E-MAIL 수신 여부")]
        public bool IsReceiveEmail { get; set; }

        /// <summary>쪽지 수신 여부</summary>
        [DisplayName("쪽지 수신 여부")]
        [Comment("쪽지 수신 여부")]
        public bool IsReceiveNote { get; set; }

        /// <summary>투자 현황 공개 여부</summary>
        [DisplayName("투자 현황 공개 여부")]
        [Comment("투자 현황 공개 여부")]
        public bool IsDisclosureInvest { get; set; }
        #endregion
    }
}
