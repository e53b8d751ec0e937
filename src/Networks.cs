/*
 * Finds the client address of a request and describes a user agent through UAParser.
 */
using UAParser;

namespace belmerel;

/// <summary>The client a request or a logged user agent comes from.</summary>
public record ClientDetails(string Browser, string OS, string Device, string IpAddress);

public static class Networks
{
    public static string GetRealIpAddress(HttpContext context)
    {
        var forwarded = context.Request.Headers["X-Forwarded-For"].FirstOrDefault();
        if (!string.IsNullOrWhiteSpace(forwarded))
            return forwarded.Split(',')[0].Trim();
        var address = context.Connection.RemoteIpAddress;
        return (address?.IsIPv4MappedToIPv6 == true ? address.MapToIPv4() : address)?.ToString() ?? "Unknown";
    }

    public static ClientDetails GetClientInfo(string? userAgent, string ip)
    {
        // A null user agent is parsed as empty text.
        var client = Parser.GetDefault().Parse(userAgent ?? string.Empty);
        return new ClientDetails(client.UA.ToString(), client.OS.ToString(), client.Device.ToString(), ip);
    }
}
