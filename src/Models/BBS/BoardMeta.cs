using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using belmerel.Constants;

// ReSharper disable InvalidXmlDocComment

namespace belmerel.Models.BBS;

/// <summary>
/// <para>게시판 메타</para>
/// </summary>
[Table("BoardMeta")]
public class BoardMeta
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
    /// <para>게시판 ID</para>
    /// </summary>
    [Required]
    [DisplayName("게시판 ID")]
    [Comment("게시판 ID")]
    public int BoardID { get; set; }
        
    /// <summary>
    /// List, Permission, Notify and Exp are owned types, so EF Core stores their properties as
    /// columns of the BoardMeta row (named like List_PerPage) rather than in tables of their own,
    /// and loads them with that row without any Include.
    /// </summary>
    public BoardListMeta List { get; set; }
        
    public BoardPermissionMeta Permission { get; set; }
        
    public BoardNotifyMeta Notify { get; set; }
        
    /// <summary>
    /// Renaming any of these four navigation properties changes the generated column prefixes, and
    /// so the schema, which then needs a migration.
    /// </summary>
    public BoardExpMeta Exp { get; set; }

    /// <summary>
    /// BoardID is required but has no unique index, so the model itself does not stop a board from
    /// having several meta rows; code that reads one board's settings picks whichever row the query
    /// returns first.
    /// </summary>
    [ForeignKey("BoardID")]
    public Board Board { get; set; }
    
}

/// <summary>
/// <para>목록 관련 여러 속성</para>
/// </summary>
[Owned]
public class BoardListMeta
{
    /// <summary>
    /// <para>상단 내용</para>
    /// </summary>
    [DisplayName("상단 내용")]
    [Comment("상단 내용")]
    public string? HeaderContent { get; set; }
        
    /// <summary>
    /// <para>하단 내용</para>
    /// </summary>
    [DisplayName("하단 내용")]
    [Comment("하단 내용")]
    public string? FooterContent { get; set; }
        
    /// <summary>
    /// <para>게시판 종류</para>
    /// </summary>
    [DisplayName("게시판 종류")]
    [Comment("게시판 종류")]
    public BoardConst.Layout? Layout { get; set; }
        
    /// <summary>
    /// <para>기본 정렬</para>
    /// </summary>
    [DisplayName("기본 정렬")]
    [Comment("기본 정렬")]
    public BoardConst.OrderBy? OrderBy { get; set; }
        
    /// <summary>
    /// <para>목록 표시</para>
    /// </summary>
    [DisplayName("목록 표시")]
    [Comment("목록 표시")]
    public byte PerPage { get; set; }
        
    /// <summary>
    /// <para>글쓰기 버튼 보이기</para>
    /// </summary>
    [DisplayName("글쓰기 버튼 보이기")]
    [Comment("글쓰기 버튼 보이기")]
    public bool AlwaysShowWriteButton { get; set; }
        
    /// <summary>
    /// <para>하단 목록 보이기</para>
    /// </summary>
    [DisplayName("하단 목록 보이기")]
    [Comment("하단 목록 보이기")]
    public bool ShowFooterListView { get; set; }
        
    /// <summary>
    /// <para>NEW 사용 여부</para>
    /// </summary>
    [DisplayName("NEW 사용 여부")]
    [Comment("NEW 사용 여부")]
    public bool IsNewIcon { get; set; }
        
    /// <summary>
    /// <para>HOT 사용 여부</para>
    /// </summary>
    [DisplayName("HOT 사용 여부")]
    [Comment("HOT 사용 여부")]
    public bool IsHotIcon { get; set; }
        
    /// <summary>
    /// <para>공지사항 제외 여부</para>
    /// </summary>
    [DisplayName("공지사항 제외 여부")]
    [Comment("공지사항 제외 여부")]
    public bool ExceptNotice { get; set; }
        
    /// <summary>
    /// <para>전체공지 제외 여부</para>
    /// </summary>
    [DisplayName("전체공지 제외 여부")]
    [Comment("전체공지 제외 여부")]
    public bool ExceptSpeaker { get; set; }
}

/// <summary>
/// <para>게시판 권한 여러 속성</para>
/// </summary>
[Owned]
public class BoardPermissionMeta
{
    /// <summary>
    /// <para>게시판 접근</para>
    /// </summary>
    [DisplayName("게시판 접근")]
    [Comment("게시판 접근")]
    public BoardConst.Permission BoardAccess { get; set; }
        
    /// <summary>
    /// <para>글 열람</para>
    /// </summary>
    [DisplayName("글 열람")]
    [Comment("글 열람")]
    public BoardConst.Permission PostView { get; set; }
        
    /// <summary>
    /// <para>글 작성</para>
    /// </summary>
    [DisplayName("글 작성")]
    [Comment("글 작성")]
    public BoardConst.Permission PostWrite { get; set; }
        
    /// <summary>
    /// <para>댓글 목록</para>
    /// </summary>
    [DisplayName("댓글 목록")]
    [Comment("댓글 목록")]
    public BoardConst.Permission CommentView { get; set; }
        
    /// <summary>
    /// <para>댓글 작성</para>
    /// </summary>
    [DisplayName("댓글 작성")]
    [Comment("댓글 작성")]
    public BoardConst.Permission CommentWrite { get; set; }
        
    /// <summary>
    /// <para>답글 작성</para>
    /// </summary>
    [DisplayName("답글 작성")]
    [Comment("답글 작성")]
    public BoardConst.Permission ReplyWrite { get; set; }
        
    /// <summary>
    /// <para>파일 업로드</para>
    /// </summary>
    [DisplayName("파일 업로드")]
    [Comment("파일 업로드")]
    public BoardConst.Permission FileUpload { get; set; }
        
    /// <summary>
    /// <para>파일 다운로드</para>
    /// </summary>
    [DisplayName("파일 다운로드")]
    [Comment("파일 다운로드")]
    public BoardConst.Permission FileDownload { get; set; }
}

/// <summary>
/// <para>게시판 알림 설정</para>
/// </summary>
[Owned]
public class BoardNotifyMeta
{
    /// <summary>
    /// <para>게시글 작성 시</para>
    /// </summary>
    [DisplayName("게시글 작성 시")]
    [Comment("게시글 작성 시")]
    public BoardConst.Notify? PostWriteNotify { get; set; }

    /// <summary>
    /// <para>댓글 작성 시</para>
    /// </summary>
    [DisplayName("댓글 작성 시")]
    [Comment("댓글 작성 시")]
    public BoardConst.Notify? CommentWriteNotify { get; set; }
        
    /// <summary>
    /// <para>답글 작성 시</para>
    /// </summary>
    [DisplayName("답글 작성 시")]
    [Comment("답글 작성 시")]
    public BoardConst.Notify? ReplyWriteNotify { get; set; }
}
