/*
 * Serves localized strings from a lazily created singleton that holds one language's key-to-text
 * table. The constructor fixes the supported list, then uses the language saved in PlayerPrefs or
 * else the system language, falling back to English if that isn't supported. It assigns the result
 * through Language, which loads the table. The static helpers all go through Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using System;


public class LocalizationText
{
	/// <summary>
	/// Root folder under Resources; a language's table is loaded from root/language/Localization,
	/// e.g. Texts/English/Localization.
	/// </summary>
	public static string localizationPath = "Texts";

	static LocalizationText _instance;

	static List<String> _supportedLanguages;

	SystemLanguage _currentLanguage;



	Dictionary<string, string> _texts;


	protected LocalizationText()
	{
		_texts = new Dictionary<string, string>();
		
		LoadSupportedLanguages();
		
		SystemLanguage lang;
		if (PlayerPrefs.HasKey("Language")) {
			lang = (SystemLanguage)PlayerPrefs.GetInt("Language");
		} else {
			lang = Application.systemLanguage;
			
			if (!_supportedLanguages.Contains(lang.ToString())) {
				lang = SystemLanguage.English;
			}
		}
		
		Language = lang;
	}


	public static LocalizationText Instance
	{
		get
		{
			if (_instance == null) _instance = new LocalizationText();
			return _instance;
		}
	}

	public List<string> SupportedLanguages
	{
		get { return _supportedLanguages; }
	}

	public SystemLanguage Language
	{
		get { return _currentLanguage; }
		// Commits and saves to PlayerPrefs only when the value differs from the current one and
		// its file loads; otherwise the previous language and texts stay.
		internal set
		{
			if (_currentLanguage != value 
				&& !String.IsNullOrEmpty(value.ToString()) 
				&& LoadLanguage(value)
			)
			{
				_currentLanguage = value;
				PlayerPrefs.SetInt("Language", (int)_currentLanguage);
				PlayerPrefs.Save();
			}
		}
	}
	
	public static SystemLanguage CurrentLanguage()
	{
		return Instance.Language;
	}

	public static void SetLanguage(string strLang)
	{
		if (String.IsNullOrEmpty(strLang)) return;

		try {
			// Enum.Parse needs an exact enum name, so an unknown name throws and is only logged.
			SystemLanguage newSys = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), strLang);
			SetLanguage(newSys);
		}
		catch (Exception e) {
			Debug.Log("EXCEPTION: " + e);
		}
	}
	
	public static void SetLanguage(SystemLanguage lang)
	{

		if (IsSupportLanguage(lang))
		{
			Instance.Language = lang;
		}
		else {
			Debug.Log("ERROR: not support language " + lang.ToString());
		}
	}

	public static List<string> GetLanguages() 
	{
		return Instance.SupportedLanguages;
	}

	public static bool IsSupportLanguage(SystemLanguage lang)
	{
		return Instance.HasLanguage(lang);
	}
	
	
	
	public static string GetText(string key)
	{
		return Instance.TextFromKey(key);
	}
	
	void LoadSupportedLanguages()
	{
		_supportedLanguages = new List<string>();
		_supportedLanguages.Add(SystemLanguage.English.ToString());
	}

	string TextFromKey(string key)
	{
		string val;
		// A missing key returns the key itself, so untranslated entries show their key.
		return _texts.TryGetValue(key, out val) ? val : key;
	}


	bool HasLanguage(SystemLanguage lang)
	{
		return _supportedLanguages.Contains(lang.ToString());
	}

	bool LoadLanguage(SystemLanguage lang)
	{
		TextAsset ta = Resources.Load(String.Format("{0}/{1}/Localization", localizationPath, lang.ToString())) as TextAsset;
		if (ta == null) {
			Debug.Log("ERROR: language not available " + lang.ToString());
			return false;
		}
		
		// Cleared only after the asset is found, so a failed load keeps the old table.
		_texts.Clear();
		
		
		// Splitting on both characters turns CRLF endings into empty lines, which the = check
		// skips.
		string[] lines = ta.text.Split(new char[]{'\n', '\r'});
		foreach (string line in lines)
		{
			if (line == null) continue;
			if (!line.Contains("=")) continue;

			string[] token = line.Split('=');

			string key  = token[0].Trim();
			// Only the text between the first and second = is kept; a backslash-n sequence in it
			// becomes a newline.
			string text = token[1];

			text = text.Replace("\\n", System.Environment.NewLine);

			string val;
			// The first definition of a key wins; later ones are logged and ignored.
			if ( !_texts.TryGetValue(key, out val) )
				_texts.Add(key, text);
			else 
				Debug.Log("WARNING: Key already exist " + key);
		}


		return true;
	}
}
