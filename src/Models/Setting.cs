using Microsoft.Extensions.Configuration;

namespace belmerel.Models
{
    /// <summary>
    /// Getter-only statics with no initializer shown here, so each stays null unless set by a
    /// static constructor.
    /// </summary>
    public static class Setting
    {
        public static AppConfig AppConfig { get; }
        public static ConnectionStrings ConnectionStrings { get; }
        public static Redis Redis { get; }
        public static Smtp Smtp { get; }
        public static Jwt Jwt { get; }

    }

    public class AppConfig
    {
        public string AppName { get; set; }
        public string AppVersion { get; set; }

        public string BaseURL { get; set; }
    }

    public class ConnectionStrings
    {
        public string DefaultConnection { get; set; }
    }

    public class Redis
    {
        public string Host { get; set; }
        /// <summary>
        /// Port is an int and defaults to 0 when the setting is absent.
        /// </summary>
        public int Port { get; set; }
        public string Password { get; set; }
    }

    public class Smtp
    {
        public string Server { get; set; }
        public int Port { get; set; }
        public bool EnableSSL { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string FromEmail { get; set; }
        public string FromName { get; set; }
    }

    public class Jwt
    {
        public string SecretKey { get; set; }
        public string Issuer { get; set; }
        public string Audience { get; set; }
        /// <summary>
        /// Token lifetimes are plain ints, so the unit rests on the code that reads them.
        /// </summary>
        public int AccessTokenExpiration { get; set; }
        public int RefreshTokenExpiration { get; set; }
    }
}
