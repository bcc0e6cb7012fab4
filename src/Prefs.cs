using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Keeps a value as JSON in a PlayerPrefs string.
/// </summary>
public static class Prefs
{
    public static T LoadJson<T>(string key)
    {
        return JsonConvert.DeserializeObject<T>(PlayerPrefs.GetString(key));
    }

    public static void SaveJson<T>(string key, T value)
    {
        PlayerPrefs.SetString(key, JsonConvert.SerializeObject(value));
    }
}
