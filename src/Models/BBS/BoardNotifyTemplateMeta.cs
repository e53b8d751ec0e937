/*
 * Stores a board's email notification texts as an EF Core owned type that lives inside the owning
 * board's row. It holds a subject and a content string for each of three events: a post, a comment
 * or a reply being written.
 */
using System.ComponentModel;
using Microsoft.EntityFrameworkCore;

namespace belmerel.Models.BBS;

[Owned]
public class BoardNotifyTemplateMeta {
    /// <summary>
    /// The strings have no initializer, so a newly created instance holds null in each until they
    /// are set.
    /// </summary>
    [DisplayName("이메일 제목 - 게시글 작성 시")]
    [Comment("이메일 제목 - 게시글 작성 시")]
    public string PostWriteEmailNotifySubject { get; set; }
    
    [DisplayName("이메일 내용 - 게시글 작성 시")]
    [Comment("이메일 내용 - 게시글 작성 시")]
    public string PostWriteEmailNotifyContent { get; set; }
    
    [DisplayName("이메일 제목 - 댓글 작성 시")]
    [Comment("이메일 제목 - 댓글 작성 시")]
    public string CommentWriteEmailNotifySubject { get; set; }
    
    [DisplayName("이메일 내용 - 댓글 작성 시")]
    [Comment("이메일 내용 - 댓글 작성 시")]
    public string CommentWriteEmailNotifyContent { get; set; }
    
    [DisplayName("이메일 제목 - 답글 작성 시")]
    [Comment("이메일 제목 - 답글 작성 시")]
    public string ReplyWriteEmailNotifySubject { get; set; }
    
    [DisplayName("이메일 내용 - 답글 작성 시")]
    [Comment("이메일 내용 - 답글 작성 시")]
    public string ReplyWriteEmailNotifyContent { get; set; }
}
