// Stand-in for I2 Localization's LocalizationManager (I2.Loc): no translation data ships, so a term's translation is the term itself. The language ("English" first) is kept as I2 keeps it: saved with PlayerPrefs under "I2 Language" and read back from there when the game starts.
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		public static string CurrentLanguage
		{
			get { return PlayerPrefs.GetString("I2 Language", "English"); }
			set { PlayerPrefs.SetString("I2 Language", value); }
		}

		public static string GetTermTranslation(string Term)
		{
			return Term;
		}
	}
}
