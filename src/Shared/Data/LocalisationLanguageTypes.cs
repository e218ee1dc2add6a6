using System;
using CountryConstants;

public static class LocalisationLanguageTypes
{
    /// <summary>
    /// The languages strings can be served in; each has its file under Resources/Localisation/.
    /// </summary>
    public enum ELanguage
    {
        NONE = 0,
        English,
        French,
        German,
        Spanish,
        Italian,
        Portuguese,
        Russian,
        Polish,
        Turkish,
        ChineseSimplified,
        Japanese,
        Korean,
    }

    /// <summary>
    /// Reads a language from its name ("English", "english") or its two-letter code ("en");
    /// anything else gives NONE.
    /// </summary>
    public static ELanguage StringToLanguage(string language)
    {
        if (string.IsNullOrWhiteSpace(language))
        {
            return ELanguage.NONE;
        }
        language = language.Trim();
        if (Enum.TryParse(language, true, out ELanguage result) && !int.TryParse(language, out _))
        {
            return result;
        }
        return LanguageCodes.FromCode(language);
    }
}
