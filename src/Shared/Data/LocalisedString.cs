using System;
using UnityEngine;

/// <summary>
/// A localisation key that reads as its string in the current language. Declared from the key:
/// LocalisedString title = "UI.ERROR";
/// </summary>
[Serializable]
public struct LocalisedString
{
    [SerializeField]
    private string key;

    public LocalisedString(string key)
    {
        this.key = key;
    }

    public string Key { get { return key; } }

    public string GetLocalisation()
    {
        return string.IsNullOrEmpty(key) ? "" : LocalisationManager.GetLocalisationParsed(key);
    }

    public static implicit operator LocalisedString(string key)
    {
        return new LocalisedString(key);
    }

    public static implicit operator string(LocalisedString localisedString)
    {
        return localisedString.GetLocalisation();
    }

    public override string ToString()
    {
        return GetLocalisation();
    }
}
