/*
 * JSON helpers over System.Text.Json. DeserializeOrDefault gives a new empty AdditionalData for
 * null, empty or JSON null input; malformed JSON still throws.
 */
using System.Text.Json;
using belmerel.Constants;

namespace belmerel;

public static class DataHelper
{
    public static string Serialize<T>(T value) => JsonSerializer.Serialize(value);

    public static AdditionalData DeserializeOrDefault(string? json) =>
        string.IsNullOrEmpty(json) ? new AdditionalData() : JsonSerializer.Deserialize<AdditionalData>(json) ?? new AdditionalData();

    public static string ToJsonAnonymous(this AdditionalData data) => Serialize(data);
}
