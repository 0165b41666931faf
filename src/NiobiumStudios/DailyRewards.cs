using FenteRel.CSD.Data;

namespace NiobiumStudios
{
    /// <summary>
    /// The daily rewards clock of this game: the claim times and day index of DailyRewardsCore over
    /// the days of the game's reward data.
    /// </summary>
    public class DailyRewards : DailyRewardsCore
    {
        public DailyRewardConfig dailyRewardData;

        protected override int RewardCount
        {
            get { return dailyRewardData.rewards.Count; }
        }

        /// <summary>
        /// Days are numbered from 1.
        /// </summary>
        public Reward GetReward(int day)
        {
            return dailyRewardData.rewards[day - 1];
        }
    }
}
