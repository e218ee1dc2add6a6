/*
 * Turns a two-letter code into the game's ELanguage value, giving NONE for any code not listed.
 */
namespace CountryConstants
{
    /// <summary>
    /// The two-letter (ISO 639-1) codes of the languages the game is served in.
    /// </summary>
    public static class LanguageCodes
    {
        public static LocalisationLanguageTypes.ELanguage FromCode(string code)
        {
            // The code is lower-cased with the invariant culture, so "EN" matches "en"; a null
            // code throws here, and a regional code such as "pt-BR" isn't split, so it gives NONE.
            switch (code.ToLowerInvariant())
            {
                case "en": return LocalisationLanguageTypes.ELanguage.English;
                case "fr": return LocalisationLanguageTypes.ELanguage.French;
                case "de": return LocalisationLanguageTypes.ELanguage.German;
                case "es": return LocalisationLanguageTypes.ELanguage.Spanish;
                case "it": return LocalisationLanguageTypes.ELanguage.Italian;
                case "pt": return LocalisationLanguageTypes.ELanguage.Portuguese;
                case "ru": return LocalisationLanguageTypes.ELanguage.Russian;
                case "pl": return LocalisationLanguageTypes.ELanguage.Polish;
                case "tr": return LocalisationLanguageTypes.ELanguage.Turkish;
                // "zh" always gives Simplified Chinese; there is no separate code for Traditional.
                case "zh": return LocalisationLanguageTypes.ELanguage.ChineseSimplified;
                case "ja": return LocalisationLanguageTypes.ELanguage.Japanese;
                case "ko": return LocalisationLanguageTypes.ELanguage.Korean;
                default: return LocalisationLanguageTypes.ELanguage.NONE;
            }
        }
    }
}
