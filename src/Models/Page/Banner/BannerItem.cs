/*
 * Describes one banner placed in a position, with a title, an optional image and its size, a link,
 * a display order, an active flag, an optional use period, a view counter and timestamps.
 * PositionID links the banner to its BannerPosition. That navigation is excluded from model
 * validation, so a form that posts only the ID can still pass. The Order and IsActive indexes
 * serve sorting and filtering.
 */
using System;
using Microsoft.EntityFrameworkCore;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;

namespace belmerel.Models.Page.Banner
{
    /// <summary>
    /// 배너 분류 (Banner Item) - 배너
    /// </summary>
    [Table("BannerItem")]
    [Index(nameof(Order), Name = "IX_BannerItem_Order")]
    [Index(nameof(IsActive), Name = "IX_BannerItem_IsActive")]
    public class BannerItem
    {
        [Comment("PK")]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("PK")]
        public int ID { get; set; }

        [Required]
        [Comment("배너 위치 ID")]
        [DisplayName("배너 위치 ID")]
        public int PositionID { get; set; }

        [Required]
        [DataType(DataType.Text)]
        [StringLength(255)]
        [Comment("배너 명")]
        [DisplayName("배너 명")]
        public string Subject { get; set; } = null!;

        /// <summary>
        /// The stored path must end in the extension, case-sensitive, so "a.PNG" fails; query
        /// strings after the extension also fail. Null skips the check.
        /// </summary>
        [RegularExpression(@".*\.(jpg|jpeg|png|gif)$", ErrorMessage = "이미지 파일은 jpg, jpeg, png, gif 형식이어야 합니다.")]
        [StringLength(1024)]
        [Comment("이미지")]
        [DisplayName("이미지")]
        public string? Image { get; set; }

        /// <summary>
        /// Range only checks a value that is present: null passes, 0 fails with the message, and 1
        /// passes. Height follows the same rule.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "숫자는 1 이상이어야 합니다.")]
        [Comment("가로 크기")]
        [DisplayName("가로 크기")]
        public int? Width { get; set; }

        [Range(1, int.MaxValue, ErrorMessage = "숫자는 1 이상이어야 합니다.")]
        [Comment("세로 크기")]
        [DisplayName("세로 크기")]
        public int? Height { get; set; }

        /// <summary>
        /// DataType.Url is a formatting hint and does not validate the address; only the
        /// 255-character limit is enforced.
        /// </summary>
        [DataType(DataType.Url)]
        [StringLength(255)]
        [Comment("주소")]
        [DisplayName("주소")]
        public string? Link { get; set; }

        /// <summary>
        /// Required cannot reject a non-nullable int, so an Order that is never set is stored as 0.
        /// </summary>
        [Required]
        [Comment("순서")]
        [DisplayName("순서")]
        public int Order { get; set; } = 0;

        /// <summary>
        /// A new banner is active unless the caller sets this to false.
        /// </summary>
        [Required]
        [Comment("사용 여부")]
        [DisplayName("사용 여부")]
        public bool IsActive { get; set; } = true;

        /// <summary>
        /// Both ends of the use period are nullable, and each is stored on its own.
        /// </summary>
        [DataType(DataType.DateTime)]
        [Comment("사용 기간 - 시작")]
        [DisplayName("사용 기간 - 시작")]
        public DateTime? StartAt { get; set; }

        [DataType(DataType.DateTime)]
        [Comment("사용 기간 - 종료")]
        [DisplayName("사용 기간 - 종료")]
        public DateTime? EndAt { get; set; }

        /// <summary>
        /// Starts at 0 for a new banner.
        /// </summary>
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

        [ForeignKey("PositionID")]
        [ValidateNever]
        public virtual BannerPosition BannerPosition { get; set; } = null!;

    }
}
