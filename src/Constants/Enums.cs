namespace belmerel.Constants;

/// <summary>What an e-mail code or token verifies.</summary>
public enum VerificationType
{
    Registration = 0,
    ResetPassword = 1,
}

public enum Gender
{
    Male = 1,
    Female = 2,
}

public enum MailStatus
{
    Pending,
    Sent,
    Failed,
}

/// <summary>How a member's sign-up is completed.</summary>
public enum RegistrationMethod
{
    EmailVerification = 0,
    Approval = 1,
}

public static class BoardConst
{
    public enum Layout { List, Gallery, Webzine }

    public enum OrderBy { Latest, Oldest, Views, Likes }

    public enum Permission { Everyone, Member, Admin }

    public enum Notify { None, Email }
}

/// <summary>Cookie names of the API's tokens.</summary>
public static class TokenType
{
    public const string AccessToken = "access_token";
    public const string RefreshToken = "refresh_token";
}

/// <summary>Upload sub paths, as the FolderMatched entries of the storage settings name them.</summary>
public static class WebRoute
{
    public const string BANNER = "banner";
    public const string GRADE = "grade";
}

public static class Program
{
    public const string IMAGE_WEBP_TYPE = ".webp";
    public const SkiaSharp.SKEncodedImageFormat IMAGE_WEBP_ENCODING = SkiaSharp.SKEncodedImageFormat.Webp;
}

public static class RedisMQ
{
    /// <summary>The channel that every server listens to.</summary>
    public const string BroadcastChannel = "belmerel:broadcast";

    public enum MessageQueueID { Banner }
}
