using System.Collections.Generic;

namespace FenteRel.Upgrades
{
    /// <summary>
    /// A display text in each language, keyed by language code ("en", "ar", ...).
    /// </summary>
    [System.Serializable]
    public class UpgradeText
    {
        public Dictionary<string, string> text = new Dictionary<string, string>();

        /// <summary>
        /// Falls back to the English text for a language this text does not have.
        /// </summary>
        public string GetText(string lang)
        {
            string value;
            return text.TryGetValue(lang, out value) ? value : text["en"];
        }
    }
}
