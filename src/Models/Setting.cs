/*
 * Exposes typed configuration. Each static property is bound from the section named after its
 * class, read through Program.Configuration. All of them are initialized together when Setting is
 * first touched, so Program.Configuration must be set before any of them is read.
 */
using Microsoft.Extensions.Configuration;

namespace belmerel.Models
{
    /// <summary>
    /// Each section of the program's configuration, bound on first use; an absent section reads
    /// as empty settings.
    /// </summary>
    public static class Setting
    {
        public static AppConfig AppConfig { get; } = Section<AppConfig>();
        public static ConnectionStrings ConnectionStrings { get; } = Section<ConnectionStrings>();
        public static Redis Redis { get; } = Section<Redis>();
        public static Smtp Smtp { get; } = Section<Smtp>();
        public static Jwt Jwt { get; } = Section<Jwt>();

        /// <summary>
        /// typeof(T).Name is the section key, so Smtp reads section "Smtp", and renaming one of
        /// these classes changes which section it binds. An absent section makes Get return null,
        /// and the fallback then gives default values: null strings and zero ints.
        /// </summary>
        private static T Section<T>() where T : new() =>
            Program.Configuration.GetSection(typeof(T).Name).Get<T>() ?? new();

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
        public int AccessTokenExpiration { get; set; }
        public int RefreshTokenExpiration { get; set; }
    }
}
