using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using Microsoft.EntityFrameworkCore;


namespace belmerel.Models.BBS
{
    /// <summary>
    /// Per-board post settings in the "PostMeta" table. List, Write and General are owned types, so
    /// by Entity Framework convention their columns are stored in this same row, with names
    /// prefixed by the navigation name, for example List_AllowBookmark. They are initialised with
    /// null! only to satisfy nullable analysis, so each must be assigned a real instance before the
    /// row is saved. By convention Entity Framework also creates an index on the BoardID foreign
    /// key.
    /// </summary>
    [Table("PostMeta")]
    public class PostMeta
    {
        /// <summary>
        ///  게시판
        /// </summary>
        [ForeignKey(nameof(BoardID))]
        public Board? Board { get; set; }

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
        [Required]
        [DisplayName("게시판 ID")]
        [Comment("게시판 ID")]
        public int BoardID { get; set; } = 0;

        /// <summary>
        /// 목록 옵션
        /// </summary>
        public PostViewMeta List { get; set; } = null!;

        /// <summary>
        /// 작성 옵션
        /// </summary>
        public PostWriteMeta Write { get; set; } = null!;

        /// <summary>
        /// 일반 옵션
        /// </summary>
        public PostGeneralMeta General { get; set; } = null!;
    }

    /// <summary>
    /// Options that control how a post is listed and viewed. Every flag defaults to false, so a new
    /// settings row starts with all of these features off. BlameHideCount is a ushort, so it ranges
    /// from 0 to 65535 and defaults to 0. Note that the label and column comment on
    /// AllowContentLinkTargetBlank describe a different setting than its name does. The stored
    /// comment text is taken from the attribute, not from the property name.
    /// </summary>
    [Owned]
    public class PostViewMeta
    {
        /// <summary>
        /// 즐겨찾기 기능
        /// </summary>
        [DisplayName("즐겨찾기 기능")]
        [Comment("즐겨찾기 기능")]
        public bool AllowBookmark { get; set; } = false;

        /// <summary>
        /// 공감 기능
        /// </summary>
        [DisplayName("공감 기능")]
        [Comment("공감 기능")]
        public bool AllowLike { get; set; } = false;

        /// <summary>
        /// 비공감 기능
        /// </summary>
        [DisplayName("비공감 기능")]
        [Comment("비공감 기능")]
        public bool AllowDislike { get; set; } = false;

        /// <summary>
        /// 본문 인쇄 기능
        /// </summary>
        [DisplayName("본문 인쇄 기능")]
        [Comment("본문 인쇄 기능")]
        public bool AllowPrint { get; set; } = false;

        /// <summary>
        /// SNS 보내기 기능
        /// </summary>
        [DisplayName("SNS 보내기 기능")]
        [Comment("SNS 보내기 기능")]
        public bool AllowSnsShare { get; set; } = false;

        /// <summary>
        /// 이전글, 다음글 버튼
        /// </summary>
        [DisplayName("이전글, 다음글 버튼")]
        [Comment("이전글, 다음글 버튼")]
        public bool AllowPrevNextBotton { get; set; } = false;

        /// <summary>
        /// 신고 기능
        /// </summary>
        [DisplayName("신고 기능")]
        [Comment("신고 기능")]
        public bool AllowBlame { get; set; } = false;

        /// <summary>
        /// 신고 시 숨김
        /// </summary>
        [DisplayName("신고 시 숨김")]
        [Comment("신고 시 숨김")]
        public ushort BlameHideCount { get; set; } = 0;

        /// <summary>
        /// 전체공지 제외 여부
        /// </summary>
        [DisplayName("전체공지 제외 여부")]
        [Comment("전체공지 제외 여부")]
        public bool AllowContentLinkTargetBlank { get; set; } = false;

        /// <summary>
        /// 주소 복사 버튼
        /// </summary>
        [DisplayName("주소 복사 버튼")]
        [Comment("주소 복사 버튼")]
        public bool AllowPostUrlCopy { get; set; } = false;

        /// <summary>
        /// 글 주소 QR 코드
        /// </summary>
        [DisplayName("글 주소 QR 코드")]
        [Comment("글 주소 QR 코드")]
        public bool AllowPostUrlQrCode { get; set; } = false;

        /// <summary>
        /// 회원 사진 공개
        /// </summary>
        [DisplayName("회원 사진 공개")]
        [Comment("회원 사진 공개")]
        public bool ShowMemberPhoto { get; set; } = false;

        /// <summary>
        /// 회원 아이콘 공개
        /// </summary>
        [DisplayName("회원 아이콘 공개")]
        [Comment("회원 아이콘 공개")]
        public bool ShowMemberIcon { get; set; } = false;

        /// <summary>
        /// 회원 가입일 공개
        /// </summary>
        [DisplayName("회원 가입일 공개")]
        [Comment("회원 가입일 공개")]
        public bool ShowMemberRegDate { get; set; } = false;
    }

    /// <summary>
    /// Options for the post writing form. HeaderContent, FooterContent and DefaultContent are each
    /// capped at 4000 characters, and DefaultSubject at 255, which matches the length of
    /// Post.Subject. UploadFilesLimit is a byte, so it ranges from 0 to 255. UploadFileMaxSize is a
    /// ushort, so it ranges from 0 to 65535, and its unit is not fixed by this type.
    /// UploadFileExtension is a single string of at most 200 characters, so every allowed extension
    /// has to fit in that length together.
    /// </summary>
    [Owned]
    public  class PostWriteMeta
    {
        /// <summary>
        /// 작성란 상단 내용
        /// </summary>
        [DisplayName("작성란 상단 내용")]
        [Comment("작성란 상단 내용")]
        [StringLength(4000)]
        public string? HeaderContent { get; set; } = null;

        /// <summary>
        /// 작성란 하단 내용
        /// </summary>
        [DisplayName("작성란 하단 내용")]
        [Comment("작성란 하단 내용")]
        [StringLength(4000)]
        public string? FooterContent { get; set; } = null;

        /// <summary>
        /// 기본 제목
        /// </summary>
        [DisplayName("기본 제목")]
        [Comment("기본 제목")]
        [StringLength(255)]
        public string? DefaultSubject { get; set; } = null;

        /// <summary>
        /// 기본 내용
        /// </summary>
        [DisplayName("기본 내용")]
        [Comment("기본 내용")]
        [StringLength(4000)]
        public string? DefaultContent { get; set; } = null;

        /// <summary>
        /// 웹 에디터 사용
        /// </summary>
        [DisplayName("웹 에디터 사용")]
        [Comment("웹 에디터 사용")]
        public bool AllowEditor { get; set; } = false;

        /// <summary>
        /// 외부 이미지 수집
        /// </summary>
        [DisplayName("외부 이미지 수집")]
        [Comment("외부 이미지 수집")]
        public bool AllowSaveExternalImage { get; set; } = false;

        /// <summary>
        /// 비밀글 사용
        /// </summary>
        [DisplayName("비밀글 사용")]
        [Comment("비밀글 사용")]
        public bool AllowSecret { get; set; } = false;

        /// <summary>
        /// Tag 사용
        /// </summary>
        [DisplayName("Tag 사용")]
        [Comment("Tag 사용")]
        public bool AllowTag { get; set; } = false;

        /// <summary>
        /// 파일 사용
        /// </summary>
        [DisplayName("파일 사용")]
        [Comment("파일 사용")]
        public bool EnableUploadFile { get; set; } = false;

        /// <summary>
        /// 파일 개수 제한
        /// </summary>
        [DisplayName("파일 개수 제한")]
        [Comment("파일 개수 제한")]
        public byte UploadFilesLimit { get; set; } = 0;

        /// <summary>
        /// 파일 용량 제한
        /// </summary>
        [DisplayName("파일 용량 제한")]
        [Comment("파일 용량 제한")]
        public ushort UploadFileMaxSize { get; set; } = 0;

        /// <summary>
        /// 파일 허용 확장자
        /// </summary>
        [DisplayName("파일 허용 확장자")]
        [Comment("파일 허용 확장자")]
        [StringLength(200)]
        public string? UploadFileExtension { get; set; } = null;
    }

    /// <summary>
    /// General protection and logging options. DeleteProtectionDays and UpdateProtectionDays are
    /// ushort values, so each ranges from 0 to 65535 days and defaults to 0. The day counts and the
    /// AllowDeleteProtection and AllowUpdateProtection switches are separate columns, so a day
    /// count can be stored while its switch is off.
    /// </summary>
    [Owned]
    public class PostGeneralMeta
    {
        /// <summary>
        /// 게시글 삭제 금지 기간
        /// </summary>
        [DisplayName("게시글 삭제 금지 기간")]
        [Comment("게시글 삭제 금지 기간")]
        public ushort DeleteProtectionDays { get; set; } = 0;

        /// <summary>
        /// 게시글 수정/삭제 금지 기간
        /// </summary>
        [DisplayName("게시글 수정/삭제 금지 기간")]
        [Comment("게시글 수정/삭제 금지 기간")]
        public ushort UpdateProtectionDays { get; set; } = 0;

        /// <summary>
        /// 게시글 보호 기능 (삭제 시)
        /// </summary>
        [DisplayName("게시글 보호 기능 (삭제 시)")]
        [Comment("게시글 보호 기능 (삭제 시)")]
        public bool AllowDeleteProtection { get; set; } = false;

        /// <summary>
        /// 게시글 보호 기능 (수정 시)
        /// </summary>
        [DisplayName("게시글 보호 기능 (수정 시)")]
        [Comment("게시글 보호 기능 (수정 시)")]
        public bool AllowUpdateProtection { get; set; } = false;

        /// <summary>
        /// 다운로드 기록
        /// </summary>
        [DisplayName("다운로드 기록")]
        [Comment("다운로드 기록")]
        public bool EnableFileDownLog { get; set; } = false;

        /// <summary>
        /// 게시글 변경 기록
        /// </summary>
        [DisplayName("게시글 변경 기록")]
        [Comment("게시글 변경 기록")]
        public bool EnablePostUpdateLog { get; set; } = false;
    }
}
