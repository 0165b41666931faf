using FenteRel.CSD;
using FenteRel.CSD.Data;
using FenteRel.Rewards;

namespace NiobiumStudios
{
    /// <summary>
    /// The daily rewards clock of this game: the claim times and day index of DailyRewardsCore over
    /// the days of the game's reward data. A claimed day's coins or keys are paid into the wallet.
    /// </summary>
    public class DailyRewards : DailyRewardsCore
    {
        public DailyRewardConfig dailyRewardData;

        protected override int RewardCount
        {
            get { return dailyRewardData.rewards.Count; }
        }

        void Awake()
        {
            onClaimPrize += PayReward;
        }

        /// <summary>
        /// Days are numbered from 1.
        /// </summary>
        public Reward GetReward(int day)
        {
            return dailyRewardData.rewards[day - 1];
        }

        void PayReward(int day)
        {
            Reward.CSDReward reward = GetReward(day).csdReward;
            if (reward.RewardType == RewardType.Coin)
            {
                Manager.DataManager.currencies.AddCurrency(CurrencyType.Coin, reward.rewardCount);
            }
            else if (reward.RewardType == RewardType.Key)
            {
                Manager.DataManager.currencies.AddCurrency(CurrencyType.Key, reward.rewardCount);
            }
        }
    }
}
