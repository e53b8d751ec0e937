using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;
using Microsoft.EntityFrameworkCore;

namespace belmerel.Models.Page
{
    /// <summary>
    /// Popup
    /// </summary>
    [Table("Popup")]
    [Index(nameof(Order), Name = "IX_Popup_Order")]
    [Index(nameof(IsActive), Name = "IX_Popup_IsActive")]
    public class Popup
    {
        /// <summary>
        /// PK
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("PK")]
        [Comment("PK")]
        public int ID { get; set; }

        /// <summary>
        /// 제목
        /// </summary>
        [Required]
        [DisplayName("제목")]
        [Comment("제목")]
        [DataType(DataType.Text)]
        [StringLength(255)]
        public string Subject { get; set; }

        /// <summary>
        /// 내용
        /// </summary>
        [DisplayName("내용")]
        [Comment("내용")]
        [DataType(DataType.Html)]
        public string? Content { get; set; }

        /// <summary>
        /// 주소
        /// </summary>
        [DisplayName("주소")]
        [Comment("주소")]
        [DataType(DataType.Url)]
        [StringLength(255)]
        public string? Link { get; set; }

        /// <summary>
        /// 사용 기간 - 시작
        /// </summary>
        [DisplayName("사용 기간 - 시작")]
        [Comment("사용 기간 - 시작")]
        [DataType(DataType.DateTime)]
        public DateTime? StartAt { get; set; }

        /// <summary>
        /// 사용 기간 - 종료
        /// </summary>
        [DisplayName("사용 기간 - 종료")]
        [Comment("사용 기간 - 종료")]
        [DataType(DataType.DateTime)]
        public DateTime? EndAt { get; set; }

        /// <summary>
        /// 순서
        /// </summary>
        [Required]
        [DisplayName("순서")]
        [Comment("순서")]
        public short Order { get; set; }

        /// <summary>
        /// 사용 여부
        /// </summary>
        [Required]
        [DisplayName("사용 여부")]
        [Comment("사용 여부")]
        public bool IsActive { get; set; }

        /// <summary>
        /// 조회 수
        /// </summary>
        [DisplayName("조회 수")]
        [Comment("조회 수")]
        public int Views { get; set; }

        /// <summary>
        /// 수정 일시
        /// </summary>
        [DisplayName("수정 일시")]
        [Comment("수정 일시")]
        [DataType(DataType.DateTime)]
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// 등록 일시
        /// </summary>
        [DisplayName("등록 일시")]
        [Comment("등록 일시")]
        [DataType(DataType.DateTime)]
        public DateTime CreatedAt { get; set; }
    }
}
