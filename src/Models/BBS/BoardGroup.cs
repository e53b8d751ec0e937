/*
 * Maps a board group (게시판 분류) row of the "BoardGroup" table for Entity Framework Core, acting as
 * the parent of Board rows, which point back at it through Board.BoardGroupID. Code has a unique
 * index, so each group address may appear only once. Boards, Posts and Comments are counters kept
 * on the row itself as unsigned ushort and uint, while the matching Board counters are int, so
 * totalling board values into a group needs explicit conversion. These counters are not derived
 * from the Board collection here.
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
/// <para>게시판 분류</para>
/// </summary>
[Table("BoardGroup")]
[Index(nameof(Code), Name = "IX_BoardGroup_Code", IsUnique = true)]
[Index(nameof(Name), Name = "IX_BoardGroup_Name")]
[Index(nameof(Order), Name = "IX_BoardGroup_Order")]
[Index(nameof(Boards), Name = "IX_BoardGroup_Boards")]
[Index(nameof(Posts), Name = "IX_BoardGroup_Posts")]
[Index(nameof(Comments), Name = "IX_BoardGroup_Comments")]
public class BoardGroup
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
    /// <para>게시판 분류 주소</para>
    /// </summary>
    [Required]
    [DisplayName("게시판 분류 주소")]
    [Comment("게시판 분류 주소")]
    [DataType(DataType.Text)]
    [StringLength(70)]
    public string Code { get; set; }
        
    /// <summary>
    /// <para>게시판 분류 명</para>
    /// </summary>
    [Required]
    [DisplayName("게시판 분류 명")]
    [Comment("게시판 분류 명")]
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
    /// <para>게시판 수</para>
    /// </summary>
    [DisplayName("게시판 수")]
    [Comment("게시판 수")]
    public ushort Boards { get; set; }
        
    /// <summary>
    /// <para>게시글 수</para>
    /// </summary>
    [DisplayName("게시글 수")]
    [Comment("게시글 수")]
    public uint Posts { get; set; }
        
    /// <summary>
    /// <para>댓글 수</para>
    /// </summary>
    [DisplayName("댓글 수")]
    [Comment("댓글 수")]
    public uint Comments { get; set; }
    
    /// <summary>
    /// <para>수정 일시</para>
    /// </summary>
    [DisplayName("수정 일시")]
    [Comment("수정 일시")]
    [DataType(DataType.DateTime)]
    public DateTime? UpdatedAt { get; set; }

    /// <summary>
    /// <para>권한 필요 여부</para>
    /// </summary>
    [DisplayName("권한 필요 여부")]
    [Comment("권한 필요 여부")]
    public bool NeedPermission { get; set; }

    /// <summary>
    /// <para>등록 일시</para>
    /// </summary>
    [DisplayName("등록 일시")]
    [Comment("등록 일시")]
    [DataType(DataType.DateTime)]
    public DateTime CreatedAt { get; set; }
    
    /// <summary>
    /// EF Core pairs this collection with Board.BoardGroup, so a Board added here gets this group's
    /// ID written to its BoardGroupID when changes are saved; it is null until loaded or assigned.
    /// </summary>
    public virtual ICollection<Board> Board { get; set; }
}
