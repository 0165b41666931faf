/*
 * Picks a random hint and returns its text for the given language key, running Arabic text through
 * LocalizationManager.ApplyRTLfix first.
 */
using FenteRel.Upgrades;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
namespace FenteRel.Utility
{
    [CreateAssetMenu(menuName = "CSD/Game Hints Database")]
    public class GameHintsDatabase : SerializedScriptableObject
    {
        public List<UpgradeText> gameHints = new List<UpgradeText>();
        public string GetRandomHint(string localizeKey = "en")
        {
            // Integer Random.Range excludes the upper bound, so index runs 0 to Count - 1; an
            // empty list still gives 0 and the lookup throws.
            int index = UnityEngine.Random.Range(0, gameHints.Count);
            if (localizeKey.Equals("ar"))
                return LocalizationManager.ApplyRTLfix(gameHints[index].GetText(localizeKey));
            else
                return gameHints[index].GetText(localizeKey);
        }
    }
}
