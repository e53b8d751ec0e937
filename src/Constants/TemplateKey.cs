namespace belmerel.Constants;

/// <summary>
/// Immutable e-mail template data set once in the constructor.
/// </summary>
public class TemplateKey(string name, string subject, string content)
{
    public string Name { get; } = name;

    public string Subject { get; } = subject;

    public string Content { get; } = content;
}
