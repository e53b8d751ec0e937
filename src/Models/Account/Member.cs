/*
 * Defines the EF Core entity for the Member table. It holds a member's identity, profile,
 * counters, status flags and timestamps. An optional grade is linked through the nullable GradeID,
 * and a one-to-one MemberApprove row shares the member's key. Navigation collections connect the
 * member to its login, email, name-change and email-change logs. DataAnnotations limit string
 * lengths and check the Phone format, and the index attributes make EF Core create the database
 * indexes. PasswordUpdatedAt and CreatedAt default to DateTime.Now when the object is constructed,
 * and RegistrationMethod defaults to EmailVerification.
 */
using belmerel.Constants;
using belmerel.Models.Log;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace belmerel.Models.Account
{
    /// <summary>
    /// SID, Email and Name have unique indexes, so saving a second member with a value already in
    /// use fails in the database on SaveChanges, not at validation. All the other indexes are
    /// non-unique and cover one column each. Name, FullName, FirstName, LastName and Password are
    /// non-nullable strings initialised with null!, so they stay null until assigned even though
    /// the compiler does not warn. IsWithdraw and DeletedAt, like IsEmailVerified and
    /// EmailVerifiedAt, are separate columns, and nothing in this class keeps each pair consistent.
    /// The Phone pattern accepts only the form 010-1234-5678, which is 13 characters and within its
    /// length of 15.
    /// </summary>
    [Table("Member")]
    [Comment("회원 정보")]
    [Index(nameof(SID), Name = "IX_Member_SID", IsUnique=true)]
    [Index(nameof(Email), Name = "IX_Member_Email", IsUnique=true)]
    [Index(nameof(Name), Name = "IX_Member_Name", IsUnique=true)]
    [Index(nameof(FullName), Name = "IX_Member_FullName")]
    [Index(nameof(Gender), Name = "IX_Member_Gender")]
    [Index(nameof(Phone), Name = "IX_Member_Phone")]
    [Index(nameof(IsEmailVerified), Name = "IX_Member_IsEmailVerified")]
    [Index(nameof(IsAuthCertified), Name = "IX_Member_IsAuthCertified")]
    [Index(nameof(IsDenied), Name = "IX_Member_IsDenied")]
    [Index(nameof(IsAdmin), Name = "IX_Member_IsAdmin")]
    [Index(nameof(IsWithdraw), Name = "IX_Member_IsWithdraw")]
    [Index(nameof(CreatedAt), Name = "IX_Member_CreatedAt")]
    [Index(nameof(DeletedAt), Name = "IX_Member_DeletedAt")]
    public class Member
    {
        /// <summary>
        /// The database assigns this identity key on insert. MemberApprove uses the same value as
        /// its own primary key through MemberID, so an approve row can point only at a member that
        /// already exists.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Comment("PK")]
        public int ID { get; set; }

        /// <summary>회원 등급 FK</summary>
        [ForeignKey("GradeID")]
        public virtual MemberGrade? MemberGrade { get; set; }

        #region 관계형

        /// <summary>회원 동의 및 수신 여부</summary>
        public virtual MemberApprove? MemberApprove { get; set; }

        /// <summary>로그인 기록</summary>
        public virtual ICollection<LoginLog>? LoginLog { get; set; }

        /// <summary>메일 발송 기록</summary>
        public virtual ICollection<EmailLog>? EmailLog { get; set; }

        /// <summary>별명 변경 여부</summary>
        public virtual ICollection<NameChangeLog>? NameChangeLog { get; set; }

        /// <summary>이메일 변경 여부</summary>
        public virtual ICollection<EmailChangeLog>? EmailChangeLog { get; set; }

        #endregion // 관계형

        #region General info
        
        /// <summary>ID</summary>
        [DisplayName("회원등급 ID")]
        [Comment("회원등급 ID")]
        public int? GradeID { get; set; }

        /// <summary>SID</summary>
        [Required]
        [DisplayName("SID")]
        [Comment("SID")]
        [StringLength(20)]
        public string SID { get; set; } = null!;

        /// <summary>E-Mail</summary>
        [Required]
        [DisplayName("이메일")]
        [Comment("이메일")]
        [StringLength(60), DataType(DataType.EmailAddress)]
        public string Email { get; set; } = null!;

        /// <summary>Name</summary>
        [DisplayName("별명")]
        [Comment("별명")]
        [StringLength(20)]
        public string Name { get; set; } = null!;

        /// <summary>본명</summary>
        [DisplayName("본명")]
        [Comment("본명")]
        [StringLength(40)]
        public string FullName { get; set; } = null!;

        /// <summary>Firstname</summary>
        [DisplayName("본명(성)")]
        [Comment("본명(성)")]
        [StringLength(20)]
        public string FirstName { get; set; } = null!;

        /// <summary>Lastname</summary>
        [DisplayName("본명(이름)")]
        [Comment("본명(이름)")]
        [StringLength(40)]
        public string LastName { get; set; } = null!;


        /// <summary>Password</summary>
        [DisplayName("비밀번호")]
        [Comment("비밀번호")]
        [StringLength(255), DataType(DataType.Password)]
        public string Password { get; set; } = null!;

        /// <summary>자기 소개</summary>
        [DisplayName("자기소개")]
        [Comment("자기소개")]
        [StringLength(1000)]
        public string? Intro { get; set; }

        /// <summary>한줄 소개</summary>
        [DisplayName("한마디")]
        [Comment("한마디")]
        [StringLength(50)]
        public string? Summary { get; set; }


        /// <summary>코인</summary>
        [DisplayName("코인")]
        [Comment("코인")]
        public long Coin { get; set; }

        /// <summary>경험치</summary>
        [DisplayName("경험치")]
        [Comment("경험치")]
        public int Exp { get; set; }

        #endregion // General info

        #region User info

        /// <summary>Phone</summary>
        [DisplayName("연락처")]
        [Comment("연락처")]
        [StringLength(15)]
        [RegularExpression(@"^010-\d{4}-\d{4}$", ErrorMessage = "전화번호 형식은 010-0000-0000 이어야 합니다.")]
        public string? Phone { get; set; }

        /// <summary>생년월일</summary>
        [DisplayName("생년월일")]
        [Comment("생년월일")]
        public DateOnly? Birthday { get; set; }

        /// <summary>성별</summary>
        [DisplayName("성별")]
        [Comment("성별")]
        [EnumDataType(typeof(Gender))]
        public Gender? Gender { get; set; }

        /// <summary>계정 사진</summary>
        [DisplayName("사진")]
        [Comment("사진")]
        [StringLength(255)]
        public string? Photo { get; set; }

        /// <summary>계정 아이콘</summary>
        [DisplayName("아이콘")]
        [Comment("아이콘")]
        [StringLength(255)]
        public string? Icon { get; set; }

        #endregion //User info

        #region Specific info

        /// <summary>메일 인증 여부</summary>
        [DisplayName("이메일 인증 여부")]
        [Comment("이메일 인증 여부")]
        public bool IsEmailVerified { get; set; } = false;

        /// <summary>본인 인증 여부</summary>
        [DisplayName("본인 인증 여부")]
        [Comment("본인 인증 여부")]
        public bool IsAuthCertified { get; set; } = false;
        
        /// <summary>차단 여부</summary>
        [DisplayName("차단 여부")]
        [Comment("차단 여부")]
        public bool IsDenied { get; set; } = false;

        /// <summary>관리자 여부</summary>
        [DisplayName("운영진 여부")]
        [Comment("운영진 여부")]
        public bool IsAdmin { get; set; } = false;

        /// <summary>탈퇴 여부</summary>
        [DisplayName("탈퇴 여부")]
        [Comment("탈퇴 여부")]
        public bool IsWithdraw { get; set; } = false;

        /// <summary>팔로잉 수</summary>
        [DisplayName("구독 중")]
        [Comment("구독 중")]
        public int Following { get; set; } = 0;

        /// <summary>팔로워 수</summary>
        [DisplayName("구독자")]
        [Comment("구독자")]
        public int Followed { get; set; } = 0;

        /// <summary>로그인 단말기 정보</summary>
        [DisplayName("로그인 단말기 정보")]
        [Comment("로그인 단말기 정보")]
        [StringLength(400)]
        public string? DeviceInfo { get; set; }

        /// <summary>회원가입 IP</summary>
        [DisplayName("회원가입 시 IP")]
        [Comment("회원가입 시 IP")]
        [StringLength(45)]
        public string? SignupIP { get; set; }

        /// <summary>마지막 로그인 IP</summary>
        [DisplayName("마지막 로그인 IP")]
        [Comment("마지막 로그인 IP")]
        [StringLength(45)]
        public string? LastLoginIp { get; set; }

        /// <summary>마지막 로그인 일시</summary>
        [DisplayName("마지막 로그인 일시")]
        [Comment("마지막 로그인 일시")]
        public DateTime? LastLoginAt { get; set; }

        #endregion // Specific info

        #region Logs

        /// <summary>마지막 이메일 변경 일시</summary>
        [DisplayName("마지막 이메일 변경 일시")]
        [Comment("마지막 이메일 변경 일시")]
        public DateTime? LastEmailChangedAt { get; set; }

        /// <summary>마지막 별명 변경 일시</summary>
        [DisplayName("마지막 별명 변경 일시")]
        [Comment("마지막 별명 변경 일시")]
        public DateTime? LastNameChangedAt { get; set; }

        /// <summary>이메일 인증 일시</summary>
        [DisplayName("이메일 인증 일시")]
        [Comment("이메일 인증 일시")]
        public DateTime? EmailVerifiedAt { get; set; }

        /// <summary>본인인증 일시</summary>
        [DisplayName("본인인증 일시")]
        [Comment("본인인증 일시")]
        public DateTime? AuthCertifiedAt { get; set; }

        /// <summary>비밀번호 변경 일시</summary>
        [DisplayName("비밀번호 변경 일시")]
        [Comment("비밀번호 변경 일시")]
        public DateTime PasswordUpdatedAt { get; set; } = DateTime.Now;

        /// <summary>가입 일시</summary>
        [DisplayName("가입 일시")]
        [Comment("가입 일시")]
        public DateTime CreatedAt { get; set; } = DateTime.Now;

        /// <summary>수정 일시</summary>
        [DisplayName("수정 일시")]
        [Comment("수정 일시")]
        public DateTime? UpdatedAt { get; set; }

        /// <summary>탈퇴 일시</summary>
        [DisplayName("탈퇴 일시")]
        [Comment("탈퇴 일시")]
        public DateTime? DeletedAt { get; set; }

        /// <summary>등급 유지 기한</summary>
        [DisplayName("등급 유지 기한")]
        [Comment("등급 유지 기한")]
        public DateTime? GradeDeadline { get; set; }

        /// <summary>가입 방식</summary>
        [DisplayName("가입 방식")]
        [Comment("가입 방식")]
        public RegistrationMethod RegistrationMethod { get; set; } = RegistrationMethod.EmailVerification;

        #endregion // Logs

    }
}
