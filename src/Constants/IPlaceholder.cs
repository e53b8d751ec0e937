namespace belmerel.Constants;

/// <summary>Values that replace the keys of a mail template.</summary>
public interface IPlaceholder
{
    IEnumerable<string> Keys { get; }

    string this[string key] { get; set; }
}
