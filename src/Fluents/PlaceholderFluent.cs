using belmerel.Constants;

namespace belmerel.Fluents;

public static class PlaceholderFluent
{
    /// <summary>Sets one value and hands the placeholders on; a missing value becomes empty.</summary>
    public static T Add<T>(this T placeholder, string key, string? value) where T : IPlaceholder
    {
        placeholder[key] = value ?? string.Empty;
        return placeholder;
    }
}
