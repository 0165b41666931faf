/*
 * Stores the inspector list of UIPointConfig entries and finds one by its targetKey.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using FenteRel.CSD.UI;
using UnityEngine;

namespace FenteRel.CSD
{
    public class UIPointsContainer : SerializedMonoBehaviour
    {

        [FoldoutGroup("Points List")]
        public List<UIPointConfig> uiPoints;

        /// <summary>
        /// Linear scan in list order: with duplicate keys the first wins, and null is returned when
        /// no key matches.
        /// </summary>
        public UIPointConfig GetUIPoint(string key)
        {
            for(int i=0;i<uiPoints.Count;i++)
            {
                if (uiPoints[i].targetKey.Equals(key))
                    return uiPoints[i];
            }
            return null;
        }
    }
}
