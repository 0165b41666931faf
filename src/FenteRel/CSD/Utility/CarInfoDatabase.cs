/*
 * An inspector-editable asset that maps part-category keys to lists of localized upgrade texts,
 * and holds a list of coin price tiers. Its properties build Odin dropdowns from the keys and
 * tiers and pick the first entries as defaults. Its lookup methods either return the English names
 * under a key, or copy the English and Arabic texts of the entry whose English text matches.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using FenteRel.Upgrades;

namespace FenteRel.CSD.Utility
{
    [CreateAssetMenu(menuName = "CSD/Info Database")]
    public class CarInfoDatabase : SerializedScriptableObject
    {
        [DictionaryDrawerSettings(DisplayMode = DictionaryDisplayOptions.CollapsedFoldout)]
        public Dictionary<string, List<UpgradeText>> partsName = new Dictionary<string, List<UpgradeText>>();
        public List<int> priceTiers = new List<int>();

        public string GetFisrtKey
        {
            get
            {
                // Takes the first key in dictionary enumeration order; an empty dictionary makes
                // the index throw.
                var _keys = new List<string>(partsName.Keys);
                return _keys[0];
            }
        }

        public ValueDropdownList<string> PartsKey
        {
            get
            {
                ValueDropdownList<string> _partsKey = new ValueDropdownList<string>();
                foreach (var item in partsName)
                {
                    _partsKey.Add(item.Key, item.Key);
                }
                return _partsKey;
            }
        }

        public string GetFisrtPart
        {
            get
            {
                // Needs at least one key with a non-empty list, and returns the English text of
                // that list's first entry.
                return partsName[GetFisrtKey][0].text["en"];
            }
        }

        public List<string> GetPartsName(string key)
        {
            List<string> _partsName = new List<string>();
            // An unknown key yields an empty list rather than an error.
            if (partsName.ContainsKey(key))
            {
                foreach (var item in partsName[key])
                {
                    _partsName.Add(item.text["en"]);
                }
            }
            return _partsName;
        }

        public UpgradeText GetText(string key, string value)
        {
            // When the key or value is not found, this fresh UpgradeText is returned with nothing
            // copied into it.
            UpgradeText _partText = new UpgradeText();
            if (partsName.ContainsKey(key))
            {
                foreach (var item in partsName[key])
                {
                    // Matches on the English text only; the first match wins and its Arabic text
                    // is copied along with it.
                    if(item.text["en"] == value)
                    {
                        _partText.text["en"] = item.text["en"];
                        _partText.text["ar"] = item.text["ar"];

                        break;
                    }
                }
            }
            return _partText;
        }

        public int GetFisrtTier
        {
            get
            {
                // Throws when no tiers are defined.
                return priceTiers[0];
            }
        }

        public ValueDropdownList<int> PriceTiers
        {
            get
            {
                ValueDropdownList<int> _priceTiers = new ValueDropdownList<int>();
                foreach (var item in priceTiers)
                {
                    // Shows each tier with a label such as "Coin 500", while the selected value
                    // stays the plain int.
                    _priceTiers.Add("Coin " + item, item);
                }
                return _priceTiers;
            }
        }
    }
}
