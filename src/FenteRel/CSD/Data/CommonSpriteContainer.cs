/*
 * Holds sprites shared by all cars: engine sprites looked up by string key, plus one sprite list
 * each for engine, intake, transmission and turbo upgrades.
 */
using System.Collections.Generic;
using FenteRel.CSD.Data;
using Sirenix.OdinInspector;
using UnityEngine;

namespace FenteRel.CSD.Data
{
    [System.Serializable]
    [CreateAssetMenu (menuName = "CSD/CommonSpriteContainer")]
    public class CommonSpriteContainer : SerializedScriptableObject
    {
        [TabGroup ("Primary")] public Dictionary<string, Sprite> engineSprites;

        [TabGroup ("Primary")] public List<Sprite> engineUpgradeSprites;

        [TabGroup ("Primary")] public List<Sprite> intakeUpgradeSprites;
        
        [TabGroup ("Primary")] public List<Sprite> transmissionUpgradeSprites;

        [TabGroup ("Primary")] public List<Sprite> turboUpgradeSprites;
    }
}
