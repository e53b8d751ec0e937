/*
 * Holds process-wide state: the single GlobalConfig that Program fills at start, and a static slot
 * for the IHttpContextAccessor so static code can reach the current request. Configure must run
 * before SenderIP or Program.database is read. Until then, both see no context.
 */
namespace belmerel;

public class GlobalConfig
{
    /// <summary>The Config table, as SetupService.RefreshConfigAsync last read it.</summary>
    public Dictionary<string, string> ConfigCache { get; set; } = new();
    public string Version { get; set; } = string.Empty;
    public string AvatarUploadPath { get; set; } = string.Empty;
    public string BaseURL { get; set; } = string.Empty;
}

public static class Globals
{
    public static GlobalConfig Config { get; } = new();

    /// <summary>Address of the client whose request sends the mail.</summary>
    public static string? SenderIP =>
        HttpContextGetter.HttpContext is { } context ? Networks.GetRealIpAddress(context) : null;
}

public static class HttpContextGetter
{
    /// <summary>
    /// Null until Configure runs. Even afterwards, HttpContext is null outside a request.
    /// </summary>
    private static IHttpContextAccessor? accessor;

    public static void Configure(IHttpContextAccessor httpContextAccessor) => accessor = httpContextAccessor;

    public static HttpContext? HttpContext => accessor?.HttpContext;
}

public class BaseException : Exception
{
    public string Area { get; }
    public string Method { get; }
    public int Code { get; }

    /// <summary>
    /// Area, Method and Code are only carried along; the message goes to Exception.
    /// </summary>
    public BaseException(string area, string method, string message, int code) : base(message)
    {
        Area = area;
        Method = method;
        Code = code;
    }
}
