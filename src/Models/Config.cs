/*
 * Defines one database entity that stores settings as key/value rows, plus several form models
 * that bind admin-posted settings from snake_case field names. The Config entity maps to the
 * "Config" table and has a unique index on Key. BasicForm and CompanyForm are filled only by model
 * binding. MetaForm and RegisterForm can also be built from a dictionary of stored column values,
 * and that constructor fills only a few of their properties. Flag settings are single chars, and
 * IsMaintenance is the only one checked against '0' or '1'.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace belmerel.Models
{
    /// <summary>
    /// The unique index on Key means a second row with an existing Key is rejected by the database
    /// when it is saved, so callers must update the existing row rather than insert a new one.
    /// </summary>
    [Table("Config")]
    [Index(nameof(Key), IsUnique = true)]
    public class Config
    {
        /// <summary>
        /// Key here is the data-annotations attribute making ID the primary key, not the Key
        /// property below.
        /// </summary>
        [Key]
        public int ID { get; set; }

        /// <summary>
        /// Required makes the column non-nullable and also fails validation for an empty string, so
        /// the string.Empty default only keeps the property non-null in code.
        /// </summary>
        [Required]
        public string Key { get; set; } = string.Empty;

        /// <summary>
        /// Value is nullable, so a key can exist with no value stored.
        /// </summary>
        public string? Value { get; set; } 

        public string? Description { get; set; }

        /// <summary>
        /// With no initializer, an object created without setting this holds DateTime.MinValue.
        /// </summary>
        public DateTime CreatedAt { get; set; } 
    }

    /// <summary>
    /// BindProperty names tie each posted field to a property, for example a posted site_name fills
    /// SiteName, so the names must match the form inputs exactly.
    /// </summary>
    public class BasicForm
    {
        [Display(Name = "사이트 이름")]
        [BindProperty(Name = "site_name")]
        public string? SiteName { get; set; }

		[Display(Name = "최고 관리자")]
		[BindProperty(Name = "root_id")]
		public string? RootID { get; set; }

        [Display(Name = "송수신 이메일")]
        [BindProperty(Name = "from_email")]
        public string? FromEmail { get; set; }

        [Display(Name = "송수신자 이름")]
        [BindProperty(Name = "from_name")]
        public string? FromName { get; set; }

        [Display(Name = "SMTP Server")]
        [BindProperty(Name = "smtp_server")]
        public string? SmtpServer { get; set; }

        /// <summary>
        /// A nullable int binds null when the field is empty; non-numeric input such as "abc" adds
        /// a model-state error instead.
        /// </summary>
        [Display(Name = "SMTP Port")]
        [BindProperty(Name = "smtp_port")]
        public int? SmtpPort { get; set; }

        /// <summary>
        /// This is a non-nullable char with no pattern check, so it stays '\0' when not posted and
        /// accepts any single character.
        /// </summary>
        [Display(Name = "SMTP Enable SSL")]
        [BindProperty(Name = "smtp_enable_ssl")]
        public char SmtpEnableSSL { get; set; }

        [Display(Name = "SMTP Username")]
        [BindProperty(Name = "smtp_username")]
        public string? SmtpUsername { get; set; }

        [Display(Name = "SMTP Password")]
        [BindProperty(Name = "smtp_password")]
        public string? SmtpPassword { get; set; }

        [Display(Name = "관리자단 접근 가능 IP")]
        [BindProperty(Name = "admin_white_ip_list")]
        public string? AdminWhiteIPList { get; set; }

        [Display(Name = "사용자단 접근 가능 IP")]
        [BindProperty(Name = "front_white_ip_list")]
        public string? FrontWhiteIPList { get; set; }

        [Display(Name = "차단 시 안내문 제목")]
        [BindProperty(Name = "block_alert_title")]
        public string? BlockAlertTitle { get; set; }

        [Display(Name = "차단 시 안내문 내용")]
        [BindProperty(Name = "block_alert_content")]
        public string? BlockAlertContent { get; set; }

        /// <summary>
        /// The pattern checks the char's string form: '1' passes, while '2' fails with the error
        /// message shown.
        /// </summary>
        [Display(Name = "점검 여부")]
        [BindProperty(Name = "is_maintenance")]
        [RegularExpression(@"^[01]$", ErrorMessage = "점검 여부는 0 또는 1이어야 합니다.")]
        public char IsMaintenance { get; set; }

        [Display(Name = "점검 내용")]
        [BindProperty(Name = "maintenance_content")]
        public string? MaintenanceContent { get; set; }
    }

	/// <summary>
	/// The parameterless constructor lets model binding create the form from a post.
	/// </summary>
	public class MetaForm
	{
		public MetaForm() { }

		/// <summary>The stored row, as the meta table's columns name it.</summary>
		public MetaForm(Dictionary<string, string?> row)
		{
			// GetValueOrDefault returns null for an absent column, so a missing key leaves the
			// property null instead of throwing.
			Title = row.GetValueOrDefault("Title");
			// The stored "Description" column fills MetaDescription; every other property not set
			// here stays null after this constructor.
			MetaDescription = row.GetValueOrDefault("Description");
		}

		[Display(Name = "Meta Title")]
		[BindProperty(Name = "meta_title")]
		public string? Title { get; set; }

		[Display(Name = "Meta Keywords")]
		[BindProperty(Name = "meta_keywords")]
		public string? MetaKeyword { get; set; }

		[Display(Name = "Meta Description")]
		[BindProperty(Name = "meta_description")]
		public string? MetaDescription { get; set; }

		[Display(Name = "Meta Author")]
		[BindProperty(Name = "meta_author")]
		public string? MetaAuthor { get; set; }

		[Display(Name = "Meta Viewport")]
		[BindProperty(Name = "meta_viewport")]
		public string? MetaViewport { get; set; }

		[Display(Name = "Meta Application Name")]
		[BindProperty(Name = "meta_application_name")]
		public string? MetaApplicationName { get; set; }

		[Display(Name = "Meta Generator")]
		[BindProperty(Name = "meta_generator")]
		public string? MetaGenerator { get; set; }

		[Display(Name = "Meta Robots")]
		[BindProperty(Name = "meta_robots")]
		public string? MetaRobots { get; set; }

		/// <summary>
		/// MetaAdds is a free-form string alongside the named meta fields.
		/// </summary>
		[Display(Name = "Meta Adds")]
		[BindProperty(Name = "meta_adds")]
		public string? MetaAdds { get; set; }
	}

    /// <summary>
    /// Each property is nullable, so fields left out of a post bind as null instead of failing.
    /// </summary>
    public class CompanyForm
    {
        [Display(Name = "회사 소개")]
        [BindProperty(Name = "company_intro")]
        public string? Intro { get; set; }

        [Display(Name = "회사 설명")]
        [BindProperty(Name = "company_description")]
        public string? Description { get; set; }

		[Display(Name = "상호 명")]
		[BindProperty(Name = "company_name")]
		public string? CompanyName { get; set; }

        [Display(Name = "사업자 등록 번호")]
        [BindProperty(Name = "company_reg_no")]
        public string? CompanyRegNo{ get; set; }

        [Display(Name = "대표자 명")] 
        [BindProperty(Name = "company_owner")]
        public string? CompanyOwner { get; set; }

		[Display(Name = "대표 전화번호")]
		[BindProperty(Name = "company_tel")]
		public string? CompanyTel { get; set; }

        [Display(Name = "FAX 번호")]
        [BindProperty(Name = "company_fax")]
        public string? CompanyFax { get; set; }

        [Display(Name = "통신판매업 신고번호")]
        [BindProperty(Name = "company_retail_sale_no")]
        public string? CompanyRetailSaleNo { get; set; }

        [Display(Name = "부가통신 사업자번호")]
        [BindProperty(Name = "company_added_sale_no")]
        public string? CompanyAddedSaleNo { get; set; }

		[Display(Name = "사업장 주소")]
		[BindProperty(Name = "company_zip_code")]
		public string? CompanyAddress { get; set; }

        [Display(Name = "호스팅 서비스")]
        [BindProperty(Name = "company_hosting")]
        public string? CompanyHosting { get; set; }

        [Display(Name = "정보관리책임자")]
        [BindProperty(Name = "company_admin_name")]
        public string? CompanyAdminName { get; set; }

		[Display(Name = "정보관리책임자 E-mail")]
		[BindProperty(Name = "company_admin_email")]
		public string? CompanyAdminEmail { get; set; }

        [Display(Name = "사이트 주소")]
        [BindProperty(Name = "company_site_url")]
        public string? CompanySiteURL{ get; set; }

		/// <summary>
		/// The bank code binds as an integer, so a non-numeric posted value becomes a model-state
		/// error, not a string.
		/// </summary>
		[Display(Name = "입금 계좌")]
		[BindProperty(Name = "company_bank_code")]
		public int? CompanyBankCode { get; set; }

        [Display(Name = "예금주")]
        [BindProperty(Name = "company_bank_owner")]
        public string? CompanyBankOwner { get; set; }

        [Display(Name = "계좌번호")]
        [BindProperty(Name = "company_bank_number")]
        public string? CompanyBankNumber { get; set; }
    }

    /// <summary>
    /// Works like MetaForm: binding uses the empty constructor, and stored rows use the dictionary
    /// constructor.
    /// </summary>
    public class RegisterForm
    {
        public RegisterForm() { }

        /// <summary>The stored row, as the register table's columns name it.</summary>
        public RegisterForm(Dictionary<string, string?> row)
        {
            // Only Title, Description and Keyword are read from the row; the char flags stay '\0'
            // and the int limits stay null.
            Title = row.GetValueOrDefault("Title");
            Description = row.GetValueOrDefault("Description");
            Keyword = row.GetValueOrDefault("Keyword");
        }

        [Display(Name = "가입 안내 제목")]
        [BindProperty(Name = "title")]
        public string? Title { get; set; }
        [Display(Name = "가입 안내 내용")]
        [BindProperty(Name = "description")]
        public string? Description { get; set; }
        [Display(Name = "가입 키워드")]
        [BindProperty(Name = "keyword")]
        public string? Keyword { get; set; }
        /// <summary>
        /// Like SmtpEnableSSL, these char flags have no pattern check.
        /// </summary>
        [Display(Name = "회원가입 차단")]
        [BindProperty(Name = "is_register_block")]
        public char IsRegisterBlock { get; set; }
        [Display(Name = "회원가입 시 이메일 인증")]
        [BindProperty(Name = "is_register_email_auth")]
        public char IsRegisterEmailAuth { get; set; }
        /// <summary>
        /// The password rules are nullable ints, so an empty field leaves a rule unset as null
        /// rather than zero.
        /// </summary>
        [Display(Name = "비밀번호 최소 길이")]
        [BindProperty(Name = "password_min_length")]
        public int? PasswordMinLength { get; set; }
        [Display(Name = "비밀번호 최소 대문자 수")]
        [BindProperty(Name = "password_uppercase_length")] 
        public int? PasswordUppercaseLength { get; set; }
        [Display(Name = "비밀번호 최소 숫자 수")]
        [BindProperty(Name = "password_numbers_length")]
        public int? PasswordNumbersLength { get; set; }
        [Display(Name = "비밀번호 최소 특수문자 수")]
        [BindProperty(Name = "password_specialchars_length")]
        public int? PasswordSpecialcharsLength { get; set; }
        [Display(Name = "금지 이메일")]
        [BindProperty(Name = "denied_email_list")]
        public string? DeniedEmailList { get; set; }
        [Display(Name = "금지 별명")]
        [BindProperty(Name = "denied_nickname_list")]
        public string? DeniedNicknameList { get; set; }
        [Display(Name = "별명 갱신 주기")]
        [BindProperty(Name = "change_nickname_day")]
        public int? ChangeNicknameDay { get; set; }
        [Display(Name = "이메일 갱신 주기")]
        [BindProperty(Name = "change_email_day")]
        public int? ChangeEmailDay { get; set; }
        [Display(Name = "비밀번호 갱신 주기")]
        [BindProperty(Name = "change_password_day")]
        public int? ChangePasswordDay { get; set; }
        /// <summary>
        /// The try count and the limit in seconds are separate nullable values, so either can be
        /// unset independently.
        /// </summary>
        [Display(Name = "로그인 시도 제한 횟수")]
        [BindProperty(Name = "max_login_try_count")]
        public int? MaxLoginTryCount { get; set; }
        [Display(Name = "로그인 시도 제한 시간")]
        [BindProperty(Name = "max_login_try_limit_second")]
        public int? MaxLoginTryLimitSecond { get; set; }
    }
}
