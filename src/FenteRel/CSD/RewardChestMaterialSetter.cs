/*
 * Assigns one shared material, looked up by chest type, to every renderer in the array; a type
 * missing from the dictionary throws KeyNotFoundException before any renderer changes.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using FenteRel.Rewards;
using UnityEngine;

namespace FenteRel.CSD
{
    public class RewardChestMaterialSetter : SerializedMonoBehaviour
    {
        public Dictionary<ChestType, Material> rewardChestMaterials;

        public MeshRenderer[] chestRendereres;
        public void SetChestType(ChestType type)
        {
            for (int i = 0; i < chestRendereres.Length; i++)
                chestRendereres[i].material = rewardChestMaterials[type];
        }
    }

}
