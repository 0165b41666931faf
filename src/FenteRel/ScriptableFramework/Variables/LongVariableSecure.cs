/*
 * Long value that lives in ObscuredPrefs rather than in the asset. It is stored under the
 * DataManager's gameLaunchType followed by key, so each launch type keeps its own value. Reads
 * return defaultValue until something is written, and every write fires OnValueChange.
 */
using FenteRel.CSD;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace FenteRel.ScriptableFramework.Variables
{
    [CreateAssetMenu(menuName = "Scriptable Framework/Variables/LongVariableSecure")]
    public class LongVariableSecure : Variable
    {
        DataManager m_DataManager;

        /// <summary>
        /// Fetched from Manager on first access and cached after that.
        /// </summary>
        public  DataManager DataManager => m_DataManager == null ? m_DataManager = Manager.GetManager<DataManager>() : m_DataManager;
        
        public  string key;
        public ObscuredLong defaultValue = 0L;

        public ObscuredLong Value
        {
            get
            {
                return ObscuredPrefs.GetLong(DataManager.gameLaunchType + key, defaultValue);
            }
            set
            {
                ObscuredPrefs.SetLong(DataManager.gameLaunchType + key, value);

                OnValueChange.Invoke();
            }
        }

        public void SetValue(long value)
        {
            Value = value;
        }

        public void SetValue(LongVariableSecure value)
        {
            Value = value.Value;
        }

        public void AddValue(long amount)
        {
            // Reads the stored value, adds to it and writes back, firing OnValueChange once.
            Value = Value + amount;
        }

        public void AddValue(LongVariableSecure amount)
        {
            Value += amount.Value;
        }

        public bool IsAvailable(long targetValue)
        {
            // Equal values count as available: a stored 100 with a target of 100 gives true.
            return Value >= targetValue;
        }
    }
}
