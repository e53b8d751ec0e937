using Microsoft.EntityFrameworkCore;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace belmerel.Models.Page
{
    /// <summary>
    /// Document
    /// </summary>
    [Table("Document")]
    [Index(nameof(Code), IsUnique = true, Name = "IX_Document_Code")]
    [Index(nameof(IsActive), Name = "IX_Document_IsActive")]
    public class Document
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
        /// 주소
        /// </summary>
        [Required]
        [DisplayName("주소")]
        [Comment("주소")]
        [DataType(DataType.Text)]
        [StringLength(30)]
        [RegularExpression("^[a-zA-Z0-9]+$", ErrorMessage = "주소는 영문 및 숫자로만 구성되어야 합니다.")]
        public string Code { get; set; }

        /// <summary>
        /// 제목
        /// </summary>
        [Required]
        [DisplayName("제목")]
        [Comment("제목")]
        [DataType(DataType.Text)]
        [StringLength(120)]
        public string Subject { get; set; }

        /// <summary>
        /// 내용
        /// </summary>
        [DisplayName("내용")]
        [Comment("내용")]
        [DataType(DataType.Html)]
        public string? Content { get; set; }

        /// <summary>
        /// <para>버전</para>
        /// </summary>
        [DisplayName("버전")]
        [DataType(DataType.Text)]
        [StringLength(30)]
        public string? Version { get; set; }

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
