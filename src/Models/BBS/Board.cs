/*
 * Maps a board (게시판) row of the "Board" table for Entity Framework Core, with each board belonging
 * to one BoardGroup through BoardGroupID and owning a collection of Post rows. The Index
 * attributes create a unique index on Code, so no two boards can share an address, and plain
 * indexes on the ordering, flag and counter columns. Posts and Comments are ordinary int columns
 * stored on the row; nothing in this class derives them from the Post collection, so whatever
 * changes posts must also keep these counts current.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

// ReSharper disable InvalidXmlDocComment

namespace belmerel.Models.BBS;

/// <summary>
/// <para>게시판</para>
/// </summary>
[Table("Board")]
[Index(nameof(Code), Name = "IX_Board_Code", IsUnique = true)]
[Index(nameof(Name), Name = "IX_Board_Name")]
[Index(nameof(Order), Name = "IX_Board_Order")]
[Index(nameof(IsSearch), Name = "IX_Board_IsSearch")]
[Index(nameof(IsActive), Name = "IX_Board_IsActive")]
[Index(nameof(Posts), Name = "IX_Board_Posts")]
[Index(nameof(Comments), Name = "IX_Board_Comments")]
public class Board
{
    /// <summary>
    ///  <para>PK</para>
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [DisplayName("PK")]
    [Comment("PK")]
    public int ID { get; set; }
        
    /// <summary>
    /// <para>분류 ID</para>
    /// </summary>
    [Required]
    [DisplayName("분류 ID")]
    [Comment("분류 ID")]
    public int BoardGroupID { get; set; }
        
    /// <summary>
    /// <para>게시판 주소</para>
    /// </summary>
    [Required]
    [DisplayName("게시판 주소")]
    [Comment("게시판 주소")]
    [DataType(DataType.Text)]
    [StringLength(70)]
    public string Code { get; set; }
        
    /// <summary>
    /// <para>게시판 이름</para>
    /// </summary>
    [Required]
    [DisplayName("게시판 이름")]
    [Comment("게시판 이름")]
    [DataType(DataType.Text)]
    [StringLength(70)]
    public string Name { get; set; }
        
    /// <summary>
    /// <para>순서</para>
    /// </summary>
    [Required]
    [DisplayName("순서")]
    [Comment("순서")]
    public short Order { get; set; }
        
    /// <summary>
    /// <para>검색 여부</para>
    /// </summary>
    [Required]
    [DisplayName("검색 여부")]
    [Comment("검색 여부")]
    public bool IsSearch { get; set; }
        
    /// <summary>
    /// <para>사용 여부</para>
    /// </summary>
    [Required]
    [DisplayName("사용 여부")]
    [Comment("사용 여부")]
    public bool IsActive { get; set; }

    /// <summary>
    /// <para>게시글 수</para>
    /// </summary>
    [DisplayName("게시글 수")]
    [Comment("게시글 수")]
    public int Posts { get; set; }
        
    /// <summary>
    /// <para>댓글 수</para>
    /// </summary>
    [DisplayName("댓글 수")]
    [Comment("댓글 수")]
    public int Comments { get; set; }
        
    /// <summary>
    /// <para>수정 일시</para>
    /// </summary>
    [DisplayName("수정 일시")]
    [Comment("수정 일시")]
    [DataType(DataType.DateTime)]
    public DateTime? UpdatedAt { get; set; }
        
    /// <summary>
    /// <para>등록 일시</para>
    /// </summary>
    [DisplayName("등록 일시")]
    [Comment("등록 일시")]
    [DataType(DataType.DateTime)]
    public DateTime CreatedAt { get; set; }

    /// <summary>
    /// The string must match the BoardGroupID property name exactly, or EF Core will not use that
    /// column as the foreign key; because BoardGroupID is a non-nullable int, every board must
    /// point at an existing group.
    /// </summary>
    [ForeignKey("BoardGroupID")]
    public BoardGroup BoardGroup { get; set; }
    /// <summary>
    /// With no initializer, this collection stays null until EF Core loads it (for example with
    /// Include) or code assigns it; being virtual lets lazy-loading proxies override it when that
    /// feature is turned on.
    /// </summary>
    public virtual ICollection<Post> Post { get; set; }
}
