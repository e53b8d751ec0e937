namespace belmerel.Models.Database;

public static class DatabaseHelper
{
    /// <summary>Claim type of the permissions granted to users and roles.</summary>
    public const string USER_PERMISSION_CLAIM = "permission";
}
