using System.Text.RegularExpressions;

/// <summary>
/// Fills the keys written into UI text as ${{KEY}} with their strings, e.g.
/// "${{UI.ERROR}}: ${{UI.ERROR.FAILED_TO_SAVE}}".
/// </summary>
public static class LocalisationUIText
{
    private static readonly Regex sKeyPattern = new Regex(@"\$\{\{([^{}]+)\}\}", RegexOptions.Compiled);

    /// <summary>
    /// A string names other keys at most this deep, so keys naming each other cannot loop.
    /// </summary>
    private const int kMaxDepth = 8;

    public static string UpdateLocalisation(string text)
    {
        for (int depth = 0; depth < kMaxDepth && text != null && text.Contains("${{"); ++depth)
        {
            text = sKeyPattern.Replace(text, match => LocalisationManager.GetLocalisationRaw(match.Groups[1].Value));
        }
        return text;
    }
}
