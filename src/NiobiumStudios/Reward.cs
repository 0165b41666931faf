using System;
using FenteRel.Rewards;
using UnityEngine;

namespace NiobiumStudios
{
    /// <summary>
    /// One day of the daily reward calendar, holding what the game gives on that day.
    /// </summary>
    [Serializable]
    public class Reward
    {
        public CSDReward csdReward = new CSDReward();

        [Serializable]
        public class CSDReward
        {
            public RewardType RewardType;
            public int rewardCount;
            public string rewardName;
            public Sprite sprite;
        }
    }
}
