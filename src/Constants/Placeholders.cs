/*
 * Key-value set of template placeholders such as "{email}" and "{code}", built by a static factory
 * for each kind of email. The factories use the private constructor to wrap a prepared dictionary,
 * while the public constructor starts empty for callers who fill it through the indexer.
 * ToDictionary returns a copy, so changes to that copy do not reach the instance.
 */
namespace belmerel.Constants;

public class Placeholders : IPlaceholder
{
    private readonly Dictionary<string, string> _values;

    /// <summary>
    /// Wraps the passed dictionary directly instead of copying it.
    /// </summary>
    private Placeholders(Dictionary<string, string> values)
    {
        _values = values;
    }

    public Placeholders() : this(new Dictionary<string, string>()) { }

    public IEnumerable<string> Keys => _values.Keys;

    public string this[string key]
    {
        // Reading a missing key throws KeyNotFoundException; setting a key adds it or overwrites
        // it.
        get => _values[key];
        set => _values[key] = value;
    }
    
    /// <summary>
    /// The keys include the braces, and TemplateKey.Register's body contains exactly "{email}" and
    /// "{code}".
    /// </summary>
    public static Placeholders RegisterEmailForm(string email, string code) =>
        new(new Dictionary<string, string>
        {
            { "{email}", email },
            { "{code}", code }
        });

    /// <summary>
    /// The registration, changed-password, withdrawal and changed-email forms take created_at as a
    /// string, so any date formatting happens before the call.
    /// </summary>
    public static Placeholders RegistrationEmailForm(string email, string createdAt) =>
        new(new Dictionary<string, string>
        {
            { "{email}", email },
            { "{created_at}", createdAt }
        });
    
    public static Placeholders ForgotPasswordEmailForm(string email, string code) =>
        new(new Dictionary<string, string>
        {
            { "{email}", email },
            { "{code}", code}
        });
    
    public static Placeholders ChangedPasswordEmailForm(string email, string createdAt) =>
        new(new Dictionary<string, string>
        {
            { "{email}", email },
            { "{created_at}", createdAt}
        });
    
    public static Placeholders WithdrawEmailForm(string email, string reason, string createdAt) =>
        new(new Dictionary<string, string>
        {
            { "{email}", email },
            { "{reason}", reason},
            { "{created_at}", createdAt}
        });
    
    public static Placeholders EmailVerifyForm(string email, string link) =>
        new(new Dictionary<string, string>
        {
            { "{email}", email },
            { "{link}", link}
        });
    
    public static Placeholders ChangedEmailForm(string email, string createdAt) =>
        new(new Dictionary<string, string>
        {
            { "{email}", email },
            { "{created_at}", createdAt}
        });

    public Dictionary<string, string> ToDictionary() => new(_values);
        
}
