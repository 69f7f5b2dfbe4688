namespace Delta.UserInterface.I18n
{
	/// <summary>
	/// Interface for localization for parsing scenes.
	/// </summary>
	public interface ILocalization
	{
		/// <summary>
		/// Get the localized string with additional arguments.
		/// </summary>
		/// <param name="identifier">Identifier of the localization.</param>
		/// <param name="args">Additional arguments.</param>
		/// <returns>Localized string.</returns>
		string GetText(string identifier, params string[] args);
		/// <summary>
		/// Sets the current manager to another language.
		/// </summary>
		/// <param name="languageIdentifier">Identifier of the language.</param>
		void SetLanguageByIdentifer(string languageIdentifier);
	}
}
