// Stand-in for I2 Localization: the current language and its code, term tables, the Localize component that shows a term's text, and RTL fixing (text kept as given).
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class TermData
    {
        public string Term;
        internal readonly Dictionary<string, string> texts = new Dictionary<string, string>();   // by language code
    }

    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();
        public static event OnLocalizeCallback OnLocalizeEvent;

        internal static readonly List<string> names = new List<string>(), codes = new List<string>();
        internal static readonly Dictionary<string, TermData> terms = new Dictionary<string, TermData>();
        internal static int current;

        static LocalizationManager() { Hosting.LocalizationHost.SetLanguages(new[] { "English", "Arabic" }, new[] { "en", "ar" }); }

        // Setting a language that is not in the list is ignored, as is setting the current one.
        public static string CurrentLanguage
        {
            get { return names[current]; }
            set
            {
                int i = names.IndexOf(value);
                if (i < 0 || i == current) return;
                current = i;
                LocalizeAll();
            }
        }

        public static string CurrentLanguageCode { get { return codes[current]; } }

        public static TermData GetTermData(string term)
        {
            TermData d;
            return term != null && terms.TryGetValue(term, out d) ? d : null;
        }

        // The term's text in the current language, or the term itself when there is none.
        internal static string Translate(string term)
        {
            TermData d = GetTermData(term);
            string text;
            return d != null && d.texts.TryGetValue(CurrentLanguageCode, out text) ? text : term;
        }

        public static string ApplyRTLfix(string line) { return line; }
        public static string ApplyRTLfix(string line, int maxCharacters, bool ignoreNumbers) { return line; }

        internal static void LocalizeAll()
        {
            foreach (var l in Localize.enabledOnes.ToArray()) l.Apply();
            if (OnLocalizeEvent != null) OnLocalizeEvent();
        }
    }

    // Shows its term's text (in the current language) on the TMP text of its GameObject.
    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;
        internal static readonly List<Localize> enabledOnes = new List<Localize>();

        void OnEnable() { enabledOnes.Add(this); Apply(); }
        void OnDisable() { enabledOnes.Remove(this); }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            Apply();
        }

        internal void Apply()
        {
            if (string.IsNullOrEmpty(mTerm)) return;
            var text = GetComponent<TMPro.TMP_Text>();
            if (text != null) text.text = LocalizationManager.Translate(mTerm);
        }
    }
}

namespace I2.Loc.Hosting
{
    // Host-facing setup of the stand-in: the language list (names with their codes) and term texts.
    public static class LocalizationHost
    {
        public static void SetLanguages(string[] names, string[] codes)
        {
            LocalizationManager.names.Clear(); LocalizationManager.names.AddRange(names);
            LocalizationManager.codes.Clear(); LocalizationManager.codes.AddRange(codes);
            LocalizationManager.current = 0;
        }

        public static void SetTranslation(string term, string languageCode, string text)
        {
            TermData d = LocalizationManager.GetTermData(term);
            if (d == null) LocalizationManager.terms[term] = d = new TermData { Term = term };
            d.texts[languageCode] = text;
        }

        public static void ClearTranslations() { LocalizationManager.terms.Clear(); }
    }
}
