/*
 * Defines the Entity Framework Core entity for one board post, mapped to the "Post" table. It
 * stores the post text, a copy of the author's SID, email and name, status flags, counters and
 * timestamps. BoardID and MemberID are the foreign keys behind the Board and Member navigations,
 * and Comment holds the post's comment entities. Because MemberID is nullable, a post can exist
 * without a member; Name then keeps its default, MEMBER_DELETE, imported from MemberExtension.
 * CreatedAt is filled from local DateTime.Now when the object is constructed, not by the database,
 * so a row loaded from the database carries its stored value instead.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using Microsoft.EntityFrameworkCore;

using static belmerel.Models.Account.MemberExtension;

namespace belmerel.Models.BBS
{
    /// <summary>
    /// Each Index attribute creates a single-column index with a fixed name; there are 21 of them,
    /// covering the searchable text fields, every flag, every counter and three of the timestamps.
    /// The Name string is independent of nameof, so renaming a property keeps the index name in
    /// migrations. Content, Password, IpAddress, UserAgent, DeletedAt and UpdatedAt have no index
    /// here. The Comments count column is separate from the Comment navigation list, and nothing in
    /// this class keeps the two in step. The file, image, video and tag counts are sbyte, so their
    /// range is -128 to 127.
    /// </summary>
    [Table("Post")]
    [Index(nameof(Subject), Name = "IX_Post_Subject")]
    [Index(nameof(SID), Name = "IX_Post_SID")]
    [Index(nameof(Email), Name = "IX_Post_Email")]
    [Index(nameof(Name), Name = "IX_Post_Name")]
    [Index(nameof(IsReply), Name = "IX_Post_IsReply")]
    [Index(nameof(IsSecret), Name = "IX_Post_IsSecret")]
    [Index(nameof(IsNotice), Name = "IX_Post_IsNotice")]
    [Index(nameof(IsSpeaker), Name = "IX_Post_IsSpeaker")]
    [Index(nameof(IsDeleted), Name = "IX_Post_IsDeleted")]
    [Index(nameof(Views), Name = "IX_Post_Views")]
    [Index(nameof(Likes), Name = "IX_Post_Likes")]
    [Index(nameof(Dislikes), Name = "IX_Post_Dislikes")]
    [Index(nameof(Comments), Name = "IX_Post_Comments")]
    [Index(nameof(Blames), Name = "IX_Post_Blames")]
    [Index(nameof(Files), Name = "IX_Post_Files")]
    [Index(nameof(Images), Name = "IX_Post_Images")]
    [Index(nameof(Videos), Name = "IX_Post_Videos")]
    [Index(nameof(Tags), Name = "IX_Post_Tags")]
    [Index(nameof(LastReplyUpdatedAt), Name = "IX_Post_LastReplyUpdatedAt")]
    [Index(nameof(LastCommentUpdatedAt), Name = "IX_Post_LastCommentUpdatedAt")]
    [Index(nameof(CreatedAt), Name = "IX_Post_CreatedAt")]
    public class Post
    {
        /// <summary>
        /// 게시판
        /// </summary>
        [ForeignKey(nameof(BoardID))]
        public virtual Board? Board { get; set; }

        /// <summary>
        /// 회원
        /// </summary>
        [ForeignKey(nameof(MemberID))]
        public virtual Models.Account.Member? Member { get; set; }

        /// <summary>
        /// 댓글
        /// </summary>
        public virtual List<Comment>? Comment { get; set; }

        /// <summary>
        /// PK
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("PK")]
        [Comment("PK")]
        public int ID { get; set; } = 0;

        /// <summary>
        /// 게시판 ID
        /// </summary>
        [DisplayName("게시판 ID")]
        [Comment("게시판 ID")]
        public int BoardID { get; set; } = 0;

        /// <summary>
        /// 회원 ID
        /// </summary>
        [DisplayName("회원 ID")]
        [Comment("회원 ID")]
        public int? MemberID { get; set; } = null;

        /// <summary>
        /// 제목
        /// </summary>
        [Required]
        [DisplayName("제목")]
        [Comment("제목")]
        [StringLength(255), DataType(DataType.Text)]
        public string Subject { get; set; } = null!;

        /// <summary>
        /// 내용
        /// </summary>
        [Required]
        [DisplayName("내용")]
        [Comment("내용")]
        [DataType(DataType.Html)]
        public string Content { get; set; } = null!;

        /// <summary>
        /// 회원 SID
        /// </summary>
        [DisplayName("회원 SID")]
        [Comment("회원 SID")]
        [StringLength(20)]
        public string? SID { get; set; } = null;

        /// <summary>
        /// 회원 이메일
        /// </summary>
        [DisplayName("회원 이메일")]
        [Comment("회원 이메일")]
        [StringLength(60)]
        public string? Email { get; set; } = null;

        /// <summary>
        /// 회원 이름
        /// </summary>
        [DisplayName("회원 이름")]
        [Comment("회원 이름")]
        [StringLength(20)]
        public string Name { get; set; } = MEMBER_DELETE;

        /// <summary>
        /// 게시글 비밀번호
        /// </summary>
        [DisplayName("게시글 비밀번호")]
        [Comment("게시글 비밀번호")]
        [StringLength(255)]
        public string? Password { get; set; } = null;

        /// <summary>
        /// 답변 여부
        /// </summary>
        [DisplayName("답변 여부")]
        [Comment("답변 여부")]
        public bool IsReply { get; set; } = false;

        /// <summary>
        /// 비밀글 여부
        /// </summary>
        [DisplayName("비밀글 여부")]
        [Comment("비밀글 여부")]
        public bool IsSecret { get; set; } = false;

        /// <summary>
        /// 일반 공지 여부
        /// </summary>
        [DisplayName("일반 공지 여부")]
        [Comment("일반 공지 여부")]
        public bool IsNotice { get; set; } = false;

        /// <summary>
        /// 전체 공지 여부
        /// </summary>
        [DisplayName("전체 공지 여부")]
        [Comment("전체 공지 여부")]
        public bool IsSpeaker { get; set; } = false;

        /// <summary>
        /// 삭제 여부
        /// </summary>
        [DisplayName("삭제 여부")]
        [Comment("삭제 여부")]
        public bool IsDeleted { get; set; } = false;

        /// <summary>
        /// 조회 수
        /// </summary>
        [DisplayName("조회 수")]
        [Comment("조회 수")]
        public uint Views { get; set; } = 0;

        /// <summary>
        /// 좋아요
        /// </summary>
        [DisplayName("좋아요")]
        [Comment("좋아요")]
        public uint Likes { get; set; } = 0;

        /// <summary>
        /// 싫어요
        /// </summary>
        [DisplayName("싫어요")]
        [Comment("싫어요")]
        public uint Dislikes { get; set; } = 0;

        /// <summary>
        /// 댓글 수
        /// </summary>
        [DisplayName("댓글 수")]
        [Comment("댓글 수")]
        public uint Comments { get; set; } = 0;

        /// <summary>
        /// 신고 수
        /// </summary>
        [DisplayName("신고 수")]
        [Comment("신고 수")]
        public uint Blames { get; set; } = 0;

        /// <summary>
        /// 파일 수
        /// </summary>
        [DisplayName("파일 수")]
        [Comment("파일 수")]
        public sbyte Files { get; set; } = 0;

        /// <summary>
        /// 이미지 수
        /// </summary>
        [DisplayName("이미지 수")]
        [Comment("이미지 수")]
        public sbyte Images { get; set; } = 0;

        /// <summary>
        /// 동영상 수
        /// </summary>
        [DisplayName("동영상 수")]
        [Comment("동영상 수")]
        public sbyte Videos { get; set; } = 0;

        /// <summary>
        /// Tag 수
        /// </summary>
        [DisplayName("Tag 수")]
        [Comment("Tag 수")]
        public sbyte Tags { get; set; } = 0;

        /// <summary>
        /// IP
        /// </summary>
        [DisplayName("IP")]
        [Comment("IP")]
        [StringLength(50)]
        public string? IpAddress { get; set; } = null;

        /// <summary>
        /// User-Agent
        /// </summary>
        [DisplayName("User-Agent")]
        [Comment("User-Agent")]
        [StringLength(255)]
        public string? UserAgent { get; set; } = null;

        /// <summary>
        /// 마지막 답변 일시
        /// </summary>
        [DisplayName("마지막 답변 일시")]
        [Comment("마지막 답변 일시")]
        [DataType(DataType.DateTime)]
        public DateTime? LastReplyUpdatedAt { get; set; } = null;

        /// <summary>
        /// 마지막 댓글 일시
        /// </summary>
        [DisplayName("마지막 댓글 일시")]
        [Comment("마지막 댓글 일시")]
        [DataType(DataType.DateTime)]
        public DateTime? LastCommentUpdatedAt { get; set; } = null;

        /// <summary>
        /// 삭제 일시
        /// </summary>
        [DisplayName("삭제 일시")]
        [Comment("삭제 일시")]
        [DataType(DataType.DateTime)]
        public DateTime? DeletedAt { get; set; } = null;

        /// <summary>
        /// 수정 일시
        /// </summary>
        [DisplayName("수정 일시")]
        [Comment("수정 일시")]
        [DataType(DataType.DateTime)]
        public DateTime? UpdatedAt { get; set; } = null;

        /// <summary>
        /// 등록 일시
        /// </summary>
        [DisplayName("등록 일시")]
        [Comment("등록 일시")]
        [DataType(DataType.DateTime)]
        public DateTime CreatedAt { get; set; } = DateTime.Now;
    }
}
