/*
 * Asset mapping each chest type to its list of reward containers; GetChestData returns the stored
 * list itself, so caller edits change the asset's data, and an unmapped type throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using FenteRel.CSD.UI;
using FenteRel.Rewards;
namespace FenteRel.Utility
{
    [CreateAssetMenu(menuName = "CSD/RewardChestData")]
    public class RewardChestData : SerializedScriptableObject
    {
        [Tooltip("Less value probabilty has less chance ")]
        public Dictionary<ChestType, List<RewardChestContainer>> rewardData;

        public List<RewardChestContainer> GetChestData(ChestType chestType)
        {
            return rewardData[chestType];
        }
    }
}
