// Stand-in for the PlayerPrefsX helper script (not the original): string arrays kept in PlayerPrefs as one JSON string.
using System.Text.Json;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool SetStringArray(string key, string[] stringArray)
    {
        PlayerPrefs.SetString(key, JsonSerializer.Serialize(stringArray ?? new string[0]));
        return true;
    }

    /// <summary>The stored array; empty when the key is missing or does not hold one.</summary>
    public static string[] GetStringArray(string key)
    {
        var text = PlayerPrefs.GetString(key, "");
        if (string.IsNullOrEmpty(text)) return new string[0];
        try { return JsonSerializer.Deserialize<string[]>(text) ?? new string[0]; }
        catch (JsonException) { return new string[0]; }
    }
}
