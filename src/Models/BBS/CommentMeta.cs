/*
 * Holds the comment settings of one board as a row of the CommentMeta table, linked through the
 * required BoardID foreign key. Property initializers supply the values a new instance starts
 * with. A row saved unchanged therefore has comments, likes, dislikes and secret comments switched
 * on, and shows 50 comments per page. Member photos, member icons, the editor, the update log, and
 * edit and delete protection all start off.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace belmerel.Models.BBS
{
    [Table("CommentMeta")]
    public class CommentMeta
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity), DisplayName("PK"), Comment("PK")]
        public int ID { get; set; }

        [Required, DisplayName("게시판 ID"), Comment("게시판 ID")]
        public int BoardID { get; set; }
        [ForeignKey(nameof(BoardID))]
        public Board Board { get; set; }

        [DisplayName("댓글 사용"), Comment("댓글 사용")]
        public bool EnableComment { get; set; } = true;

        /// <summary>
        /// PerPage is a ushort, so it can range from 0 to 65535; it starts at 50.
        /// </summary>
        [DisplayName("목록 표시"), Comment("목록 표시")]
        public ushort PerPage { get; set; } = 50;

        [DisplayName("댓글 공감 사용"), Comment("댓글 공감 사용")]
        public bool AllowLike { get; set; } = true;

        [DisplayName("댓글 비공감 사용"), Comment("댓글 비공감 사용")]
        public bool AllowDisLike { get; set; } = true;

        [DisplayName("회원 사진 공개"), Comment("회원 사진 공개")]
        public bool ShowMemberPhoto { get; set; } = false;

        [DisplayName("회원 아이콘 공개"), Comment("회원 아이콘 공개")]
        public bool ShowMemberIcon { get; set; } = false;

        [DisplayName("안내 문구"), Comment("안내 문구"), StringLength(1000)]
        public string? ContentPlaceholder { get; set; }

        /// <summary>
        /// The default range is 10 to 1000 characters. Comment.Content is a 4000-character column,
        /// so a maximum above 4000 allows text longer than the column can hold.
        /// </summary>
        [DisplayName("최소 입력 글자"), Comment("최소 입력 글자")]
        public ushort MinContentLength { get; set; } = 10;

        [DisplayName("최대 입력 글자"), Comment("최대 입력 글자")]
        public ushort MaxContentLength { get; set; } = 1000;

        [DisplayName("웹 에디터 사용"), Comment("웹 에디터 사용")]
        public bool EnableEditor { get; set; } = false;

        [DisplayName("비밀글 사용"), Comment("비밀글 사용")]
        public bool AllowSecret { get; set; } = true;

        /// <summary>
        /// BlameHideCount starts at 0 and is unsigned, so it never holds a negative count.
        /// </summary>
        [DisplayName("댓글 신고 시 숨김"), Comment("댓글 신고 시 숨김")]
        public ushort BlameHideCount { get; set; } = 0;

        /// <summary>
        /// The day counts start at 7 for deletion and 3 for editing. They sit beside the
        /// AllowDeleteProtection and AllowUpdateProtection flags, which both start false.
        /// </summary>
        [DisplayName("댓글 삭제 금지 기간"), Comment("댓글 삭제 금지 기간")]
        public ushort DeleteProtectionDays { get; set; } = 7; 

        [DisplayName("댓글 수정 금지 기간"), Comment("댓글 수정 금지 기간")]
        public ushort UpdateProtectionDays { get; set; } = 3;

        [DisplayName("댓글 보호 기능 (삭제 시)"), Comment("댓글 보호 기능 (삭제 시)")]
        public bool AllowDeleteProtection { get; set; } = false;

        [DisplayName("댓글 보호 기능 (수정 시)"), Comment("댓글 보호 기능 (수정 시)")]
        public bool AllowUpdateProtection { get; set; } = false;

        [DisplayName("댓글 변경 기록"), Comment("댓글 변경 기록")]
        public bool EnableCommentUpdateLog { get; set; } = false;
    }
}
