/*
 * Stores named values of any type in one dictionary asset, so components can write and read shared
 * state by string key; the typed getters return 0 or false when a key is absent.
 */
using Sirenix.OdinInspector;

using System.Collections.Generic;
using UnityEngine;

namespace FenteRel.ProCamera
{
    [CreateAssetMenu(menuName = "Pro Camera/Create Black Board")]
    public class Blackboard : SerializedScriptableObject
    {

        public Dictionary<string, object> data = new Dictionary<string, object>();

        /// <summary>
        /// Inserts or overwrites, so a repeated key keeps only the latest value.
        /// </summary>
        public void SetData(string key, object value)
        {
            if (!data.ContainsKey(key))
            {
                data.Add(key, value);
            }
            else
            {
                data[key] = value;
            }
        }

        public bool Contains(string key)
        {
            return data.ContainsKey(key);
        }

        /// <summary>
        /// The stored value must be boxed as exactly int; unboxing a float or any other type throws
        /// InvalidCastException.
        /// </summary>
        public int GetInt(string key)
        {
            if (Contains(key)) return (int)data[key];
            return 0;
        }


        public float GetFloat(string key)
        {
            if (Contains(key)) return (float)data[key];
            return 0;
        }


        public bool GetBool(string key)
        {
            if (Contains(key)) return (bool)data[key];
            return false;
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }
    }
}
