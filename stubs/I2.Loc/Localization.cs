// Stands in for the I2 Localization plug-in (namespace I2.Loc): the game's terms, read from
// Localization/terms.json beside the program (shipped from src/Localization/), by language.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		private static List<string> languages;
		private static Dictionary<string, List<string>> terms;
		private static string currentLanguage;

		static LocalizationManager()
		{
			var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Localization", "terms.json")));
			languages = data["Languages"].ToObject<List<string>>();
			terms = data["Terms"].ToObject<Dictionary<string, List<string>>>();
			EngineHost.OnReset += () => currentLanguage = null;
		}

		public static List<string> GetAllLanguages()
		{
			return new List<string>(languages);
		}

		/// <summary>The first language of the file until one is chosen; only a language of the file is taken. Shown Localize texts follow.</summary>
		public static string CurrentLanguage
		{
			get { return currentLanguage ?? languages[0]; }
			set
			{
				if (!languages.Contains(value)) return;
				currentLanguage = value;
				Localize.LocalizeAll();
			}
		}

		/// <summary>The term's text in the current language; null for a term the file has not.</summary>
		internal static string GetTranslation(string term)
		{
			List<string> texts;
			return term != null && terms.TryGetValue(term, out texts) ? texts[languages.IndexOf(CurrentLanguage)] : null;
		}
	}

	public static class ScriptLocalization
	{
		/// <summary>The term's text in the current language; null for an unknown term (callers test IsNullOrEmpty).</summary>
		public static string Get(string term)
		{
			return LocalizationManager.GetTranslation(term);
		}
	}

	/// <summary>Shows its term's text on the Text of its object when enabled, when the term is set and when the language changes.</summary>
	public class Localize : MonoBehaviour
	{
		private static readonly List<Localize> enabledOnes = new List<Localize>();

		static Localize()
		{
			EngineHost.OnReset += enabledOnes.Clear;
		}

		[SerializeField]
		private string mTerm;

		/// <summary>Sets the term and shows it; the secondary term (font) is not used by this stand-in, null keeps it.</summary>
		public void SetTerm(string primary, string secondary)
		{
			if (primary != null) mTerm = primary;
			OnLocalize();
		}

		internal static void LocalizeAll()
		{
			foreach (var localize in enabledOnes.ToArray()) localize.OnLocalize();
		}

		private void OnEnable()
		{
			enabledOnes.Add(this);
			OnLocalize();
		}

		private void OnDisable()
		{
			enabledOnes.Remove(this);
		}

		/// <summary>An unknown term leaves the text as it is.</summary>
		private void OnLocalize()
		{
			string translation = LocalizationManager.GetTranslation(mTerm);
			Text text = GetComponent<Text>();
			if (translation != null && text != null) text.text = translation;
		}
	}
}
