// Stand-in for SmartLocalization: a small working replacement, not the plugin's code. The language
// files are the game's data: Localization/<code>.txt beside the program, one "key=value" a line.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
	public class LanguageManager
	{
		static LanguageManager instance;
		readonly Dictionary<string, string> texts = new Dictionary<string, string>();

		/// <summary>Starts in English until a language is chosen.</summary>
		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LanguageManager();
					instance.Load("en");
				}
				return instance;
			}
		}

		public void ChangeLanguage(string languageCode)
		{
			Load(languageCode);
			Debug.Log("(language) " + languageCode);
		}

		void Load(string languageCode)
		{
			texts.Clear();
			foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Localization", languageCode + ".txt")))
			{
				int at = line.IndexOf('=');
				if (at > 0)
					texts[line.Substring(0, at)] = line.Substring(at + 1);
			}
		}

		public string GetTextValue(string key)
		{
			return texts.TryGetValue(key, out string value) ? value : null;
		}
	}
}
