/*
 * Record holding an optional email; a foreach yields the single key "Email", and the indexer
 * returns null for any other key.
 */
namespace belmerel.Constants;

public record AdditionalData
{
    public string? Email { get; init; }

    public string? this[string key] => key == nameof(Email) ? Email : null;

    public IEnumerator<string> GetEnumerator()
    {
        yield return nameof(Email);
    }
}
