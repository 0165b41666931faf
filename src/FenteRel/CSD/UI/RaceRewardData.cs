using System;
using FenteRel.CSD.Data;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// One reward row: its amount (negative for a penalty) and the currency it is paid in.
    /// </summary>
    [Serializable]
    public class RaceRewardData
    {
        public int totalReward;
        public CurrencyType currencyType;
    }
}
