/*
 * Describes one FAQ entry under a category, with a question, an HTML answer, an optional
 * description, a display order, an active flag, a view count and timestamps. The FaqCategory
 * navigation is excluded from model validation, so a form that posts only CategoryID can still
 * pass. Order and IsActive are indexed.
 */
using System;
using Microsoft.EntityFrameworkCore;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;

namespace belmerel.Models.Page.Faq
{
    /// <summary>
    /// 자주 묻는 질문 (FAQ Item) - FAQ 질문
    /// </summary>
    [Table("FaqItem")]
    [Index(nameof(Order), Name = "IX_FaqItem_Order")]
    [Index(nameof(IsActive), Name = "IX_FaqItem_IsActive")]
    public class FaqItem
    {
        [Comment("PK")]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("PK")]
        public int ID { get; set; }

        [Required]
        [Comment("분류 ID")]
        [DisplayName("분류 ID")]
        public int CategoryID { get; set; }

        [Required]
        [DataType(DataType.Text)]
        [StringLength(255)]
        [Comment("질문")]
        [DisplayName("질문")]
        public string Question { get; set; } = null!;

        /// <summary>
        /// Unlike Question, it carries no Required or length attribute, though its non-nullable
        /// type still makes it a required column when nullable reference types are enabled.
        /// </summary>
        [DataType(DataType.Html)]
        [Comment("답변")]
        [DisplayName("답변")]
        public string Answer { get; set; } = null!;

        /// <summary>
        /// <para>설명</para>
        /// </summary>
        [DisplayName("설명")]
        [DataType(DataType.Text)]
        public string? Description { get; set; }

        /// <summary>
        /// A non-nullable int always passes Required, so an Order that is never set stays 0.
        /// </summary>
        [Required]
        [Comment("순서")]
        [DisplayName("순서")]
        public int Order { get; set; } = 0;

        /// <summary>
        /// A new entry is active unless the caller sets this to false.
        /// </summary>
        [Required]
        [Comment("사용 여부")]
        [DisplayName("사용 여부")]
        public bool IsActive { get; set; } = true;

        [Comment("조회 수")]
        [DisplayName("조회 수")]
        public int Views { get; set; } = 0;

        [DataType(DataType.DateTime)]
        [Comment("수정 일시")]
        [DisplayName("수정 일시")]
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// Has no default, so an unset value is DateTime.MinValue.
        /// </summary>
        [DataType(DataType.DateTime)]
        [Comment("등록 일시")]
        [DisplayName("등록 일시")]
        public DateTime CreatedAt { get; set; }

        /* 관계 */

        [ForeignKey("CategoryID")]
        [ValidateNever]
        public virtual FaqCategory FaqCategory { get; set; } = null!;

    }
}
