// Stand-in for the I2 Localization plug-in (I2.Loc.LocalizationManager): the terms ship with the
// game in Resources/I2Languages.csv, one row a term and one column a language (the first is the
// default). The chosen language is kept in PlayerPrefs and chosen again at the next launch.
// Translations fill "{[NAME]}" from the registered parameter managers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }

    public static class LocalizationManager
    {
        public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();
        /// <summary>Told by LocalizeAll, so texts that show terms can refresh.</summary>
        public static event Action OnLocalizeEvent;

        static List<string> languages;
        static Dictionary<string, string[]> terms;
        static string currentLanguage;
        /// <summary>The PlayerPrefs key that keeps the chosen language.</summary>
        const string LanguageKey = "I2Language";

        static void Load()
        {
            if (terms != null) return;
            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "I2Languages.csv"));
            languages = SplitCsv(lines[0]).Skip(1).ToList();
            terms = lines.Skip(1).Where(l => l.Trim().Length > 0).Select(SplitCsv).ToDictionary(f => f[0], f => f.Skip(1).ToArray());
            string kept = UnityEngine.PlayerPrefs.GetString(LanguageKey);
            currentLanguage = languages.Contains(kept) ? kept : languages[0];
        }

        static string[] SplitCsv(string line)
        {
            return Regex.Matches(line, "(?<=^|,)(\"(?:[^\"]|\"\")*\"|[^,]*)")
                .Select(m => m.Value.StartsWith("\"") ? m.Value.Substring(1, m.Value.Length - 2).Replace("\"\"", "\"") : m.Value)
                .ToArray();
        }

        public static string CurrentLanguage
        {
            get { Load(); return currentLanguage; }
            set
            {
                Load();
                if (!languages.Contains(value) || value == currentLanguage) return;
                currentLanguage = value;
                UnityEngine.PlayerPrefs.SetString(LanguageKey, value);
                UnityEngine.PlayerPrefs.Save();
                LocalizeAll(true);
            }
        }

        /// <summary>With AllowDiscartingRegion, "English (Canada)" matches "English".</summary>
        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true)
        {
            Load();
            if (Language == null) return false;
            return languages.Contains(Language)
                || AllowDiscartingRegion && languages.Contains(Regex.Replace(Language, @"\s*\(.*\)$", ""));
        }

        /// <summary>The term in the current language; null for a term the file lacks.</summary>
        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0)
        {
            Load();
            if (Term == null || !terms.TryGetValue(Term, out string[] texts)) return null;
            int column = languages.IndexOf(currentLanguage);
            string text = column < texts.Length && texts[column].Length > 0 ? texts[column] : texts[0];
            return Regex.Replace(text, @"\{\[(\w+)\]\}", m =>
                ParamManagers.Select(p => p.GetParameterValue(m.Groups[1].Value)).FirstOrDefault(v => v != null) ?? m.Value);
        }

        public static void LocalizeAll(bool Force = false)
        {
            OnLocalizeEvent?.Invoke();
        }
    }
}
