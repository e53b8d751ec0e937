using belmerel.Models;
using belmerel.Models.Account;
using belmerel.Models.BBS;
using belmerel.Models.Log;
using belmerel.Models.Page;
using belmerel.Models.Page.Banner;
using belmerel.Models.Page.Faq;
using belmerel.Models.Contents;
using belmerel.Models.Interfaces;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations.Schema;

/// <summary>
/// EF Core session for the forum; each DbSet property maps its entity type to a table, and the set
/// is bound by the context base class at construction, so the null! initializers only silence
/// nullable warnings and are never read as null.
/// </summary>
public class DefaultDbContext(DbContextOptions<DefaultDbContext> options) : IdentityDbContext<IUser>(options)
{
    /// <summary>
    /// 서버 설정
    /// </summary>
    public DbSet<Config> Config { get; set; } = null!;
    /// <summary>
    /// 약관
    /// </summary>
    public DbSet<Document> Document { get; set; } = null!;
    /// <summary>
    /// FAQ 카테고리
    /// </summary>
    public DbSet<FaqCategory> FaqCategory { get; set; } = null!;
    /// <summary>
    /// FAQ
    /// </summary>
    public DbSet<FaqItem> FaqItem { get; set; } = null!;
    /// <summary>
    /// 메인 페이지 팝업
    /// </summary>
    public DbSet<Popup> Popup { get; set; } = null!;
    /// <summary>
    /// 배너 위치 그룹
    /// </summary>
    public DbSet<BannerPosition> BannerPosition { get; set; } = null!;
    /// <summary>
    /// 배너
    /// </summary>
    public DbSet<BannerItem> BannerItem { get; set; } = null!;
    /// <summary>
    /// 회원
    /// </summary>
    public DbSet<Member> Member { get; set; } = null!;
    /// <summary>
    /// 회원 승인 (회원가입 심사중인 회원)
    /// </summary>
    public DbSet<MemberApprove> MemberApprove { get; set; } = null!;
    /// <summary>
    /// 회원 등급
    /// </summary>
    public DbSet<MemberGrade> MemberGrade { get; set; } = null!;
    /// <summary>
    /// 리프래쉬 토큰
    /// </summary>
    public DbSet<RefreshToken> RefreshToken { get; set; } = null!;
    /// <summary>
    /// 이메일 검증 토큰
    /// </summary>
    public DbSet<EmailVerifyToken> EmailVerifyToken { get; set; } = null!;
    /// <summary>
    /// 이메일 검증 숫자
    /// </summary>
    public DbSet<EmailVerifyNumber> EmailVerifyNumber { get; set; } = null!;
    /// <summary>
    /// 로그인 로그
    /// </summary>
    public DbSet<LoginLog> LoginLog { get; set; } = null!;
    /// <summary>
    /// 이메일 발송 로그
    /// </summary>
    public DbSet<EmailLog> EmailLog { get; set; } = null!;
    /// <summary>
    /// 이메일 변경 로그
    /// </summary>
    public DbSet<EmailChangeLog> EmailChangeLog { get; set; } = null!;
    /// <summary>
    /// 닉네임 변경 로그
    /// </summary>
    public DbSet<NameChangeLog> NameChangeLog { get; set; } = null!;
    /// <summary>
    /// 게시판 그룹
    /// </summary>
    public DbSet<BoardGroup> BoardGroup { get; set; } = null!;
    /// <summary>
    /// 게시판
    /// </summary>
    public DbSet<Board> Board { get; set; } = null!;
    /// <summary>
    /// 게시판 메타
    /// </summary>
    public DbSet<BoardMeta> BoardMeta { get; set; } = null!;
    /// <summary>
    /// 게시물
    /// </summary>
    public DbSet<Post> Post { get; set; } = null!;
    /// <summary>
    /// 게시물 메타
    /// </summary>
    public DbSet<PostMeta> PostMeta { get; set; } = null!;
    /// <summary>
    /// 댓글
    /// </summary>
    public DbSet<Comment> Comment { get; set; } = null!;
    /// <summary>
    /// 댓글 메타
    /// </summary>
    public DbSet<CommentMeta> CommentMeta { get; set; } = null!;
    /// <summary>
    /// 포럼 설정
    /// </summary>
    public DbSet<Forum> Forum { get; set; } = null!;

    /// <summary>
    /// Every entity mapping here comes from EF Core conventions and attributes on the model
    /// classes, since no fluent configuration is added; keys, indexes or relationships that
    /// attributes cannot express must be declared in this method before migrations will include
    /// them.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Calling the base first keeps any configuration a parent context applies; fluent rules
        // added after this line override conventions for the same entity.
        base.OnModelCreating(modelBuilder);
    }
}
