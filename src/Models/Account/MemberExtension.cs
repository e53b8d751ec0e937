namespace belmerel.Models.Account;

public static class MemberExtension
{
    /// <summary>Name shown for content whose member is gone.</summary>
    public const string MEMBER_DELETE = "탈퇴회원";
}
