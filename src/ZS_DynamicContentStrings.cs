/// <summary>
/// Loads version-specific localisation strings from the downloaded file into the localisation
/// manager each time its content changes.
/// </summary>
public class ZS_DynamicContentStrings : ZS_DynamicContentVersioned
{
	// Methods
	protected override void OnContentChanged ( string content )
	{
		base.OnContentChanged ( content );

		ParseRawDataBase.ReadData ( out string [][] data, content, ParseRawDataBase.Format.MemeStyle );

		// All earlier dynamic strings are cleared first, so a key removed from the file also
		// disappears from the game.
		LocalisationManager.ClearDynamicLocalisations ();

		foreach ( string [] strings in data ) {
			// Each row is read as key, language name and text. Rows with fewer than three columns
			// and rows naming an unknown language, which maps to NONE, are skipped.
			if ( strings.Length >= 3 ) {
				string dynamicKey = strings [ 0 ];
				string languageName = strings [ 1 ];
				string languageValue = strings [ 2 ];

				LocalisationLanguageTypes.ELanguage language = LocalisationLanguageTypes.StringToLanguage ( languageName );
				if ( language != LocalisationLanguageTypes.ELanguage.NONE ) {
					LocalisationManager.AddDynamicLocalisation ( language, dynamicKey, languageValue );
				}
			}
		}
	}

	// Properties
	protected override string TargetFile => "strings.txt";
}
