using System;
using System.Collections.Generic;
using System.IO;
using Mimenia.SDK.GUI;

/// <summary>
/// The texts of the current language, read from Resources/Language/&lt;CODE&gt;.txt: one key, a tab and
/// the text a line ("\n" in a text is a line break, {0}, {1}... take the values). Keys match in
/// any case; a missing key gives the key itself.
/// </summary>
public static class Language
{
	private static Dictionary<string, string> texts;

	public static LanguageCode CurrentLanguage { get; private set; }

	/// <summary>
	/// Switches to the language saved in the profile; an empty or unknown one keeps the current.
	/// </summary>
	public static void doLoad(string lang)
	{
		LanguageCode code;
		if (!Enum.TryParse(lang, true, out code))
		{
			code = CurrentLanguage;
		}
		SwitchLanguage(code);
	}

	/// <summary>
	/// Loads the language's texts and has every label rewrite itself.
	/// </summary>
	public static void SwitchLanguage(LanguageCode code)
	{
		CurrentLanguage = code;
		Load();
		foreach (UILocale locale in UnityEngine.Object.FindObjectsOfType(typeof(UILocale)))
		{
			locale.ChangedLanguage(code);
		}
	}

	private static void Load()
	{
		texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Language", CurrentLanguage + ".txt");
		if (File.Exists(path))
		{
			foreach (string line in File.ReadAllLines(path))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0)
				{
					texts[line.Substring(0, tab).Trim()] = line.Substring(tab + 1).Replace("\\n", "\n");
				}
			}
		}
	}

	public static string Get(string key, params string[] values)
	{
		if (texts == null)
		{
			Load();
		}
		string text;
		if (!texts.TryGetValue(key, out text))
		{
			return key;
		}
		for (int i = 0; i < values.Length; i++)
		{
			text = text.Replace("{" + i + "}", values[i]);
		}
		return text;
	}

	public static string GetValue(string key, params string[] values)
	{
		return Get(key, values);
	}
}
