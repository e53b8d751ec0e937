/*
 * Holds a board's experience-point settings as an EF Core owned type, so by default its columns
 * sit in the owning board's table rather than a table of their own. The values come in three
 * groups: points per action, points for undoing an action, and a day window per action. Each value
 * is bounded by a Range attribute that model validation checks on posted forms. The values are
 * plain data, and whatever awards points reads these properties.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace belmerel.Models.BBS;

/// <summary>
/// An owned type has no key of its own, so an instance is saved and loaded only through the entity
/// that owns it.
/// </summary>
[Owned]
public class BoardExpMeta {
    /// <summary>
    /// A bool defaults to false, so experience is off until set. DisplayName labels the field in
    /// forms, and Comment becomes the database column comment.
    /// </summary>
    [DisplayName("경험치 기능")]
    [Comment("경험치 기능")]
    public bool EnableExp { get; set; }
    [DisplayName("경험치 안내")]
    [Comment("경험치 안내")]
    public bool ShowExpGuide { get; set; }
    // 쓰기
    [DisplayName("게시글 작성")]
    [Comment("게시글 작성")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort PostWriteExp { get; set; } = 0;
    /// <summary>
    /// The reward fields typed ushort cannot hold a negative value. Range narrows them to 0–10,000
    /// although the type reaches 65,535, and the bound is checked only where data-annotation
    /// validation runs, not when the property is assigned directly.
    /// </summary>
    [DisplayName("댓글 작성")]
    [Comment("댓글 작성")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort CommentWriteExp { get; set; } = 0;
    /// <summary>
    /// Every action follows one naming pattern, here FileUploadExp, FileUploadUndoExp and
    /// FileUploadExpWithinDays, so a new action needs all three fields added.
    /// </summary>
    [DisplayName("파일 업로드")]
    [Comment("파일 업로드")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort FileUploadExp { get; set; } = 0;
    
    // 파일 다운로드 === 쓰기 기준이니 음수가 들어감
    [DisplayName("파일 다운로드")]
    [Comment("파일 다운로드")]
    [Range(-10_000, 10_000, ErrorMessage = "값은 -10,000 ~ 10,000 사이를 입력합니다.")]
    public short FileDownloadExp { get; set; } = 0;
    
    // 읽기
    [DisplayName("게시글 읽기")]
    [Comment("게시글 읽기")]
    [Range(-10_000, 10_000, ErrorMessage = "값은 -10,000 ~ 10,000 사이를 입력합니다.")]
    public short OtherPostReadExp { get; set; } = 0;
    // 좋아요 싫어요
    [DisplayName("게시글 좋아요")]
    [Comment("게시글 좋아요")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OtherPostLikeExp { get; set; } = 0;
    /// <summary>
    /// This field is unsigned, so disliking someone else's post can only be set to zero or more
    /// points. OwnPostDisLikeExp, for the author, is signed.
    /// </summary>
    [DisplayName("게시글 싫어요")]
    [Comment("게시글 싫어요")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OtherPostDisLikeExp { get; set; } = 0;
    [DisplayName("댓글 좋아요")]
    [Comment("댓글 좋아요")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OtherCommentLikeExp { get; set; } = 0;
    [DisplayName("댓글 싫어요")]
    [Comment("댓글 싫어요")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OtherCommentDisLikeExp { get; set; } = 0;
    

    // 자신이 작성한 글
    [DisplayName("내 게시글 읽힘")]
    [Comment("내 게시글 읽힘")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OwnPostReadExp { get; set; } = 0;
    [DisplayName("내 게시글 좋아요")]
    [Comment("내 게시글 좋아요")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OwnPostLikeExp { get; set; } = 0;
    /// <summary>
    /// This field is signed and accepts -10,000 to 10,000. A value such as -5 is stored as -5, and
    /// short's range of -32,768 to 32,767 holds either bound.
    /// </summary>
    [DisplayName("내 게시글 싫어요")]
    [Comment("내 게시글 싫어요")]
    [Range(-10_000, 10_000, ErrorMessage = "값은 -10,000 ~ 10,000 사이를 입력합니다.")]
    public short OwnPostDisLikeExp { get; set; } = 0;
    [DisplayName("내 댓글 좋아요")]
    [Comment("내 댓글 좋아요")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OwnCommentLikeExp { get; set; } = 0;

    /// <summary>
    /// Of the comment reactions, only this author-side dislike takes a negative amount.
    /// </summary>
    [DisplayName("내 댓글 싫어요")]
    [Comment("내 댓글 싫어요")]
    [Range(-10_000, 10_000, ErrorMessage = "값은 -10,000 ~ 10,000 사이를 입력합니다.")]
    public short OwnCommentDisLikeExp { get; set; } = 0;
    
    // 취소
    [DisplayName("게시글 작성 취소")]
    [Comment("게시글 작성 취소")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort PostWriteUndoExp { get; set; } = 0;
    
    /// <summary>
    /// All undo amounts are ushort values from 0 to 10,000 and carry no sign, so whether one is
    /// added or taken away is decided by the code that applies it.
    /// </summary>
    [DisplayName("댓글 작성 취소")]
    [Comment("댓글 작성 취소")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort CommentWriteUndoExp { get; set; } = 0;
    
    [DisplayName("파일 업로드 취소")]
    [Comment("파일 업로드 취소")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort FileUploadUndoExp { get; set; } = 0;
    
    
    /// <summary>
    /// The matching OtherPostReadExp is signed, but this undo amount is unsigned, so it holds only
    /// a size from 0 to 10,000.
    /// </summary>
    [DisplayName("게시글 읽기 취소")]
    [Comment("게시글 읽기 취소")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OtherPostReadUndoExp { get; set; } = 0;
    
    [DisplayName("게시글 좋아요 취소")]
    [Comment("게시글 좋아요 취소")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OtherPostLikeUndoExp { get; set; } = 0;
    
    [DisplayName("게시글 싫어요 취소")]
    [Comment("게시글 싫어요 취소")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OtherPostDisLikeUndoExp { get; set; } = 0;
    
    [DisplayName("댓글 좋아요 취소")]
    [Comment("댓글 좋아요 취소")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OtherCommentLikeUndoExp { get; set; } = 0;
    
    [DisplayName("댓글 싫어요 취소")]
    [Comment("댓글 싫어요 취소")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OtherCommentDisLikeUndoExp { get; set; } = 0;
    
    [DisplayName("내 게시글 읽힘 취소")]
    [Comment("내 게시글 읽힘 취소")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OwnPostReadUndoExp { get; set; } = 0;
    
    [DisplayName("내 게시글 좋아요 취소")]
    [Comment("내 게시글 좋아요 취소")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OwnPostLikeUndoExp { get; set; } = 0;
    [DisplayName("내 게시글 싫어요 취소")]
    [Comment("내 게시글 싫어요 취소")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OwnPostDisLikeUndoExp { get; set; } = 0;
    [DisplayName("내 댓글 좋아요 취소")]
    [Comment("내 댓글 좋아요 취소")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OwnCommentLikeUndoExp { get; set; } = 0;
    [DisplayName("내 댓글 싫어요 취소")]
    [Comment("내 댓글 싫어요 취소")]
    [Range(0, 10_000, ErrorMessage = "값은 0 ~ 10,000 사이를 입력합니다.")]
    public ushort OwnCommentDisLikeUndoExp { get; set; } = 0;


    // 쓰기
    [DisplayName("게시글 작성 기한")]
    [Comment("게시글 작성 기한")]
    [Range(0, 365, ErrorMessage = "값은 0 ~ 365 사이를 입력합니다.")]
    public ushort PostWriteExpWithinDays { get; set; } = 0;
    /// <summary>
    /// Each WithinDays field pairs with one action and is limited to 0–365. What the window is
    /// counted from, and what 0 means, depends on the code that reads it.
    /// </summary>
    [DisplayName("댓글 작성 기한")]
    [Comment("댓글 작성 기한")]
    [Range(0, 365, ErrorMessage = "값은 0 ~ 365 사이를 입력합니다.")]
    public ushort CommentWriteExpWithinDays { get; set; } = 0;
    [DisplayName("파일 업로드 기한")]
    [Comment("파일 업로드 기한")]
    [Range(0, 365, ErrorMessage = "값은 0 ~ 365 사이를 입력합니다.")]
    public ushort FileUploadExpWithinDays { get; set; } = 0;
    
    // 읽기
    [DisplayName("게시글 읽기 기한")]
    [Comment("게시글 읽기 기한")]
    [Range(0, 365, ErrorMessage = "값은 0 ~ 365 사이를 입력합니다.")]
    public ushort OtherPostReadExpWithinDays { get; set; } = 0;
    // 좋아요 싫어요
    [DisplayName("게시글 좋아요 기한")]
    [Comment("게시글 좋아요 기한")]
    [Range(0, 365, ErrorMessage = "값은 0 ~ 365 사이를 입력합니다.")]
    public ushort OtherPostLikeExpWithinDays { get; set; } = 0;
    [DisplayName("게시글 싫어요 기한")]
    [Comment("게시글 싫어요 기한")]
    [Range(0, 365, ErrorMessage = "값은 0 ~ 365 사이를 입력합니다.")]
    public ushort OtherPostDisLikeExpWithinDays { get; set; } = 0;
    [DisplayName("댓글 좋아요 기한")]
    [Comment("댓글 좋아요 기한")]
    [Range(0, 365, ErrorMessage = "값은 0 ~ 365 사이를 입력합니다.")]
    public ushort OtherCommentLikeExpWithinDays { get; set; } = 0;
    [DisplayName("댓글 싫어요 기한")]
    [Comment("댓글 싫어요 기한")]
    [Range(0, 365, ErrorMessage = "값은 0 ~ 365 사이를 입력합니다.")]
    public ushort OtherCommentDisLikeExpWithinDays { get; set; } = 0;
    

    // 자신이 작성한 글
    [DisplayName("내 게시글 읽힘 기한")]
    [Comment("내 게시글 읽힘 기한")]
    [Range(0, 365, ErrorMessage = "값은 0 ~ 365 사이를 입력합니다.")]
    public ushort OwnPostReadExpWithinDays { get; set; } = 0;
    [DisplayName("내 게시글 좋아요 기한")]
    [Comment("내 게시글 좋아요 기한")]
    [Range(0, 365, ErrorMessage = "값은 0 ~ 365 사이를 입력합니다.")]
    public ushort OwnPostLikeExpWithinDays { get; set; } = 0;
    [DisplayName("내 게시글 싫어요 기한")]
    [Comment("내 게시글 싫어요 기한")]
    [Range(0, 365, ErrorMessage = "값은 0 ~ 365 사이를 입력합니다.")]
    public ushort OwnPostDisLikeExpWithinDays { get; set; } = 0;
    [DisplayName("내 댓글 좋아요 기한")]
    [Comment("내 댓글 좋아요 기한")]
    [Range(0, 365, ErrorMessage = "값은 0 ~ 365 사이를 입력합니다.")]
    public ushort OwnCommentLikeExpWithinDays { get; set; } = 0;
    /// <summary>
    /// Like every field here it defaults to 0, so a new owner starts with all amounts and windows
    /// at zero.
    /// </summary>
    [DisplayName("내 댓글 싫어요 기한")]
    [Comment("내 댓글 싫어요 기한")]
    [Range(0, 365, ErrorMessage = "값은 0 ~ 365 사이를 입력합니다.")]
    public ushort OwnCommentDisLikeExpWithinDays { get; set; } = 0;
}
