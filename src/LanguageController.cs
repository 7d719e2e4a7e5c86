/*
 * Keeps a fixed table of string codes, each with two texts, and returns one according to the
 * device language.
 */
using UnityEngine;

public class LanguageController
{
	/// <summary>
	/// Pairs a code with its texts: index 0 is used for Russian, and index 1 for every other
	/// language.
	/// </summary>
	public class Trans{
		public string code;
		public string[] val;

		public Trans(string code, string[] val){
			this.code = code;
			this.val = val;
		}
	}

	public static Trans[] translations = new Trans[]{
	new Trans("unity_failed",new string[]{"Не удалось загрузить видео. Проверьте соединение с интернетом", "Failed to load the video. Check internet connection"}),
	new Trans("record_failed",new string[]{"Не удалось определить голос", "Unable to determine the voice"}),
	new Trans("video",new string[]{"Открыть новый элемент за просмотр рекламы?", "Open new element for viewing ads?"}),
	new Trans("yes",new string[]{"Да", "Yes"}),
	new Trans("saved",new string[]{"Сохранено", "Saved"}),
	new Trans("iplay",new string[]{"Неоновые татуировки в телефоне!", "Neon tattoos in the phone!"}),
	new Trans("inapp",new string[]{"В приложении", "In the app"}),
    new Trans("max_item",new string[]{"Больше добавить нельзя!", "You can not add more!"}),
    new Trans("app_name",new string[]{"Неон Татуировки Симулятор", "Neon Tattoo gun Simulator"}),
	};

	/// <summary>
	/// Scans linearly, so with duplicate codes only the first counts; an unknown code comes back
	/// unchanged, so GetString("abc") returns "abc".
	/// </summary>
	public static string GetString(string s){
		for(int i = 0; i < translations.Length; i++){
			if(translations[i].code == s){
				if (Application.systemLanguage == SystemLanguage.Russian)
				return translations[i].val[0];
				return translations[i].val[1];
			}
		}
		return s;
	}
}
