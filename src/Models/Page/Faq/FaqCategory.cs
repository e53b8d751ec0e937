/*
 * Maps an FAQ category to the FaqCategory table through Entity Framework Core, with a
 * database-generated integer key. Code is required and must be 1 to 30 ASCII letters or digits, as
 * the regular expression and length limit enforce. Subject is required and at most 255 characters.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace belmerel.Models.Page.Faq
{
    /// <summary>
    /// The unique index makes the database reject a second category with the same Code, so a
    /// duplicate fails at save time. Order is indexed but may repeat.
    /// </summary>
    [Table("FaqCategory")]
    [Index(nameof(Code), IsUnique = true, Name = "IX_FaqCategory_Code")]
    [Index(nameof(Order), Name = "IX_FaqCategory_Order")]
    public class FaqCategory
    {
        /// <summary>
        /// Stays null unless the query loads the related items, so code reading it must handle
        /// null.
        /// </summary>
        public virtual List<FaqItem>? FaqItem { get; set; }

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
        /// 분류 명
        /// </summary>
        [Required]
        [DisplayName("분류 명")]
        [Comment("분류 명")]
        [DataType(DataType.Text)]
        [StringLength(255)]
        public string Subject { get; set; }

        /// <summary>
        /// 순서
        /// </summary>
        [Required]
        [DisplayName("순서")]
        [Comment("순서")]
        public int Order { get; set; }

        /// <summary>
        /// 사용 여부
        /// </summary>
        [Required]
        [DisplayName("사용 여부")]
        [Comment("사용 여부")]
        public bool IsActive { get; set; }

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
