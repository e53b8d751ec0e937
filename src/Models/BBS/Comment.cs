/*
 * Maps one board comment to a row of the Comment table through EF Core attributes. Required keys
 * tie the comment to a Board and a Post, and an optional MemberID ties it to a Member. A nullable
 * ParentID, together with the Parent and Reply navigations, lets comments nest under other
 * comments. The same row also holds author details, a secret flag, a soft-delete flag with its
 * timestamp, unsigned vote and report counters, and request metadata. Each Index attribute on the
 * class adds a named, non-unique, single-column index.
 */
using belmerel.Models.Account;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace belmerel.Models.BBS
{
    [Table("Comment")]
    [Index(nameof(ParentID), Name = "IX_Comment_ParentID")]
    [Index(nameof(SID), Name = "IX_Comment_SID")]
    [Index(nameof(Email), Name = "IX_Comment_Email")]
    [Index(nameof(Name), Name = "IX_Comment_Name")]
    [Index(nameof(IsSecret), Name = "IX_Comment_IsSecret")]
    [Index(nameof(IsDeleted), Name = "IX_Comment_IsDeleted")]
    [Index(nameof(Likes), Name = "IX_Comment_Likes")]
    [Index(nameof(Dislikes), Name = "IX_Comment_Dislikes")]
    [Index(nameof(Blames), Name = "IX_Comment_Blames")]
    [Index(nameof(Replies), Name = "IX_Comment_Replies")]
    [Index(nameof(CreatedAt), Name = "IX_Comment_CreatedAt")]
    public class Comment
    {
        /// <summary>
        /// The database generates this key when the row is inserted.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity), DisplayName("PK"), Comment("PK")]
        public int ID { get; set; }

        [Required, DisplayName("게시판 ID"), Comment("게시판 ID")]
        public int BoardID { get; set; }
        [ForeignKey(nameof(BoardID))]
        public Board Board { get; set; }

        [Required, DisplayName("게시글 ID"), Comment("게시글 ID")]
        public int PostID { get; set; }
        [ForeignKey(nameof(PostID))]
        public Post Post { get; set; }

        /// <summary>
        /// MemberID is nullable, so a comment can exist without a Member row; SID, Email and Name
        /// are nullable strings kept on the comment row itself.
        /// </summary>
        [DisplayName("회원 ID"), Comment("회원 ID")]
        public int? MemberID { get; set; }
        [ForeignKey(nameof(MemberID))]
        public Member Member { get; set; }

        /// <summary>
        /// ParentID is the Parent navigation name plus ID, so EF Core conventions take it as the
        /// self-referencing foreign key; null means the comment has no parent.
        /// </summary>
        [DisplayName("부모 댓글 ID"), Comment("부모 댓글 ID")]
        public int? ParentID { get; set; }

        /// <summary>
        /// Depth is an unsigned 16-bit value, so it can only range from 0 to 65535.
        /// </summary>
        [Required, DisplayName("댓글 깊이"), Comment("댓글 깊이")]
        public ushort Depth { get; set; }

        /// <summary>
        /// Required makes the column non-nullable, and StringLength caps it at 4000 characters.
        /// </summary>
        [Required, DisplayName("댓글 내용"), Comment("댓글 내용"), StringLength(4000)]
        public string Content { get; set; }

        [DisplayName("회원 SID"), Comment("회원 SID"), StringLength(20)]
        public string? SID { get; set; }

        [DisplayName("회원 이메일"), Comment("회원 이메일"), StringLength(60)]
        public string? Email { get; set; }

        [DisplayName("회원 이름"), Comment("회원 이름"), StringLength(20)]
        public string? Name { get; set; }

        [DisplayName("댓글 비밀번호"), Comment("댓글 비밀번호"), StringLength(255)]
        public string? Password { get; set; }

        [DisplayName("비밀글 여부"), Comment("비밀글 여부")]
        public bool IsSecret { get; set; }

        [DisplayName("삭제 여부"), Comment("삭제 여부")]
        public bool IsDeleted { get; set; } = false;

        /// <summary>
        /// The counters are unsigned and start at 0, so they cannot hold negative values;
        /// subtracting 1 from 0 in unchecked arithmetic wraps to uint.MaxValue.
        /// </summary>
        [DisplayName("좋아요"), Comment("좋아요")]
        public uint Likes { get; set; } = 0;

        [DisplayName("싫어요"), Comment("싫어요")]
        public uint Dislikes { get; set; } = 0;

        [DisplayName("신고 수"), Comment("신고 수")]
        public uint Blames { get; set; } = 0;

        [DisplayName("대댓글 수"), Comment("대댓글 수")]
        public uint Replies { get; set; } = 0;

        [DisplayName("IP"), Comment("IP"), StringLength(50)]
        public string? IpAddress { get; set; }

        [DisplayName("User-Agent"), Comment("User-Agent"), StringLength(255)]
        public string? UserAgent { get; set; }

        [DisplayName("삭제 일시"), Comment("삭제 일시"), DataType(DataType.DateTime)]
        public DateTime? DeletedAt { get; set; }

        [DisplayName("수정 일시"), Comment("수정 일시"), DataType(DataType.DateTime)]
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// CreatedAt is non-nullable and has no initializer, so it holds DateTime.MinValue unless
        /// the caller sets it.
        /// </summary>
        [DisplayName("등록 일시"), Comment("등록 일시"), DataType(DataType.DateTime)]
        public DateTime CreatedAt { get; set; }

        public Comment? Parent { get; set; }
        /// <summary>
        /// Reply starts as an empty list, so replies can be added without a null check.
        /// </summary>
        public ICollection<Comment> Reply { get; set; } = new List<Comment>();
    }
}
