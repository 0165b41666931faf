/*
 * Holds the list of daily reward entries as an asset.
 */
using System.Collections.Generic;
using NiobiumStudios;
using Sirenix.OdinInspector;
using FenteRel.CSD.Utility;
using UnityEngine;
using UnityEngine.Purchasing;

namespace FenteRel.CSD.Data
{
    [CreateAssetMenu(menuName ="CSD/Dail Reward Data")]
    public class DailyRewardConfig : SerializedScriptableObject
    {
        public List<Reward> rewards;
    }
}
