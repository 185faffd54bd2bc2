// Stand-in for I2 Localization's LocalizationManager (I2.Loc): no translation data ships, so the language is just kept ("English" first) and a term's translation is the term itself.
namespace I2.Loc
{
	public static class LocalizationManager
	{
		public static string CurrentLanguage { get; set; } = "English";

		public static string GetTermTranslation(string Term)
		{
			return Term;
		}
	}
}
