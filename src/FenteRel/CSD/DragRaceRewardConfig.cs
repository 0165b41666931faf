using System;
using UnityEngine;

namespace FenteRel.CSD
{
    /// <summary>
    /// Drag race payout rules. Coin rewards are percentages of basePrice; each shift table is
    /// indexed by how many shifts of that kind the race had, and counts past its end use the last
    /// entry.
    /// </summary>
    [Serializable]
    public class DragRaceRewardConfig
    {
        public float[] startPerfectPercentages = { 0f, 10f };
        public float[] perfectShiftPercentages = { 0f, 4f, 8f, 12f, 16f, 20f };
        public float[] goodShiftPercentages = { 0f, 2f, 4f, 6f, 8f, 10f };
        public float[] lateShiftPercentages = { 0f, 2f, 4f, 6f, 8f, 10f };
        public float[] earlyShiftPercentages = { 0f, 2f, 4f, 6f, 8f, 10f };

        /// <summary>
        /// A race of bestRaceTime seconds or less earns the whole time bonus and one of
        /// worstRaceTime or more earns none; between them the bonus falls off linearly.
        /// </summary>
        public float bestRaceTime = 10f;
        public float worstRaceTime = 20f;
        public float timeBonusPercentage = 20f;

        /// <summary>
        /// Keys for a win by tier of total wins: tier n covers n * winsPerKeyTier wins up to the next
        /// tier, and tiers past the table use its last entry.
        /// </summary>
        public int winsPerKeyTier = 10;
        public int[] keyRewards = { 1, 2, 3 };

        /// <summary>
        /// The race prize, which the remote settings keep (500 unless they say otherwise).
        /// </summary>
        public int basePrice
        {
            get { return Manager.RemoteSettingsManager.dragRaceRewardBasePrice; }
        }

        public int GetRewardValue(int count, float[] percentages)
        {
            if (percentages.Length == 0)
            {
                return 0;
            }
            float percentage = percentages[Mathf.Clamp(count, 0, percentages.Length - 1)];
            return Mathf.RoundToInt(basePrice * percentage / 100f);
        }

        /// <summary>
        /// A race time of zero or less means the race was not timed, which earns nothing.
        /// </summary>
        public int GetTimeReward(float raceTime)
        {
            if (raceTime <= 0f)
            {
                return 0;
            }
            float share = Mathf.InverseLerp(worstRaceTime, bestRaceTime, raceTime);
            return Mathf.RoundToInt(basePrice * timeBonusPercentage / 100f * share);
        }

        public int GetKeyRewrad(int winCount)
        {
            if (keyRewards.Length == 0)
            {
                return 0;
            }
            return keyRewards[Mathf.Clamp(winCount / winsPerKeyTier, 0, keyRewards.Length - 1)];
        }
    }
}
