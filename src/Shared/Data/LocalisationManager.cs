using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serves the game's strings by key in the chosen language. The strings ship as
/// Resources/Localisation/&lt;Language&gt;.json; a key missing from the language falls back to
/// English, then to the key itself. Strings downloaded as dynamic content come first.
/// </summary>
public static class LocalisationManager
{
    private const string kFolder = "Localisation/";
    private const LocalisationLanguageTypes.ELanguage kFallbackLanguage = LocalisationLanguageTypes.ELanguage.English;

    [Serializable]
    private class LocalisationFile
    {
        public Entry[] strings = new Entry[0];
    }

    [Serializable]
    private class Entry
    {
        public string key;
        public string value;
    }

    private static readonly Dictionary<string, string> sStrings = new Dictionary<string, string>();
    private static readonly Dictionary<string, string> sFallback = new Dictionary<string, string>();
    private static readonly Dictionary<LocalisationLanguageTypes.ELanguage, Dictionary<string, string>> sDynamic = new Dictionary<LocalisationLanguageTypes.ELanguage, Dictionary<string, string>>();
    private static bool sInitialised;

    public static LocalisationLanguageTypes.ELanguage CurrentLanguage { get; private set; }

    /// <summary>
    /// Loads the strings of the language; nothing is read again for the same language unless
    /// forceReload is set. A language without a file is served in English.
    /// </summary>
    public static void Initialise(bool forceReload, LocalisationLanguageTypes.ELanguage language)
    {
        if (language == LocalisationLanguageTypes.ELanguage.NONE)
        {
            language = kFallbackLanguage;
        }
        if (sInitialised && !forceReload && language == CurrentLanguage)
        {
            return;
        }

        Load(kFallbackLanguage, sFallback);
        if (!Load(language, sStrings))
        {
            Debug.LogWarning($"No strings ship for {language}, using {kFallbackLanguage}");
            language = kFallbackLanguage;
            Load(language, sStrings);
        }
        CurrentLanguage = language;
        sInitialised = true;
    }

    private static bool Load(LocalisationLanguageTypes.ELanguage language, Dictionary<string, string> strings)
    {
        strings.Clear();
        TextAsset asset = Resources.Load<TextAsset>(kFolder + language);
        if (asset == null)
        {
            return false;
        }
        foreach (Entry entry in JsonUtility.FromJson<LocalisationFile>(asset.text).strings)
        {
            strings[entry.key] = entry.value;
        }
        return true;
    }

    private static bool TryGet(string key, out string value)
    {
        if (!sInitialised)
        {
            Initialise(false, kFallbackLanguage);
        }
        if (sDynamic.TryGetValue(CurrentLanguage, out Dictionary<string, string> dynamic) && dynamic.TryGetValue(key, out value))
        {
            return true;
        }
        return sStrings.TryGetValue(key, out value) || sFallback.TryGetValue(key, out value);
    }

    public static bool DoesLocalisationExistParsed(string key)
    {
        return TryGet(key, out _);
    }

    /// <summary>
    /// The string of the key with the keys it names (${{KEY}}) filled in; the key itself when none
    /// is known.
    /// </summary>
    public static string GetLocalisationParsed(string key)
    {
        return TryGet(key, out string value) ? LocalisationUIText.UpdateLocalisation(value) : key;
    }

    /// <summary>
    /// The string of the key as written, keys it names left in; the key itself when none is known.
    /// </summary>
    internal static string GetLocalisationRaw(string key)
    {
        return TryGet(key, out string value) ? value : key;
    }

    public static void AddDynamicLocalisation(LocalisationLanguageTypes.ELanguage language, string key, string value)
    {
        if (!sDynamic.TryGetValue(language, out Dictionary<string, string> strings))
        {
            strings = new Dictionary<string, string>();
            sDynamic.Add(language, strings);
        }
        strings[key] = value;
    }

    public static void ClearDynamicLocalisations()
    {
        sDynamic.Clear();
    }
}
