/*
 * Wraps one secure long variable per currency type to read, set, add and test amounts and to
 * attach change listeners. Every set or add also raises DataManager.GameDataVersion by 0.0001. A
 * type missing from currenciesData makes any of these calls throw KeyNotFoundException.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using FenteRel.ScriptableFramework.Variables;
using UnityEngine;
using UnityEngine.Events;

namespace FenteRel.CSD.Data
{
    public class Currency
    {

        public Dictionary<CurrencyType, LongVariableSecure> currenciesData;
        public long GetCurrency(CurrencyType type)
        {
            return (long)currenciesData[type].Value;
        }

        /// <summary>
        /// Number of key-currency units needed to cover the coin shortfall, at 500 coins each,
        /// rounded up. For a price of 1200 with 100 coins: 1100/500 gives 3. Coins that cover the
        /// price give 0.
        /// </summary>
        public int GetKeyCurrencyForInSufficientCoin(long value)
        {
            long shortfall = value - GetCurrency(CurrencyType.Coin);
            Debug.Log(shortfall);
            return Mathf.Max(0, Mathf.CeilToInt(shortfall/ 500f));
        }

        public void SetCurrency(CurrencyType type, long value)
        {

            currenciesData[type].SetValue(value);
            // Ten currency changes raise the version by 0.001 in total.
            Manager.DataManager.GameDataVersion += 0.0001f;
        }
        
        public void AddCurrency(CurrencyType type, long value)
        {
            currenciesData[type].AddValue(value);
            Manager.DataManager.GameDataVersion += 0.0001f;
        }

        public void AddCurrencyListener(CurrencyType type, UnityAction action)
        {
            currenciesData[type].OnValueChange.AddListener(action);
        }

        public void RemoveCurrencyListener(CurrencyType type, UnityAction action)
        {
            currenciesData[type].OnValueChange.RemoveListener(action);
        }

        public bool IsAvailable(CurrencyType type, long targetValue)
        {
            return  currenciesData[type].IsAvailable(targetValue);
        }

        public bool IsAvailable(Dictionary<CurrencyType, long> targetValues)
        {
            // Stops at the first currency that falls short and returns false; an empty dictionary
            // returns true.
            foreach (var value in targetValues)
            {
                if (!currenciesData[value.Key].IsAvailable(value.Value))
                    return false;
            }
            return true;
        }

        
    }
}
