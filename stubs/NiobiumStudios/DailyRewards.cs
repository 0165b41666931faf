// Stand-in for NiobiumStudios' Daily Rewards asset: the claim clock and the reward index, kept in PlayerPrefs, read
// against a world clock. The game's copy of the asset also ties it to its own reward data (the DailyRewards
// component with dailyRewardData/GetReward, and Reward); those parts name project types, so they live in src and
// derive from DailyRewardsCore here.
using System;
using System.Globalization;
using NiobiumStudios.Hosting;
using UnityEngine;
using UnityEngine.Hosting;

namespace NiobiumStudios
{
    // The world clock: asked for the time on request, answers on a later frame (from the machine's clock here).
    public static class WorldClockBuilder
    {
        public enum State { NotInitialized, Requesting, Initialized, Failed }
        public static State currentState { get; internal set; }

        internal static void Request(Action<bool> answered)
        {
            currentState = State.Requesting;
            Later.Run(() =>
            {
                currentState = WorldClockHost.Reachable ? State.Initialized : State.Failed;
                answered(currentState == State.Initialized);
            });
        }
    }

    // Days are numbered from 1. A reward is claimable when none was ever claimed, or a day (RewardPeriod) after the
    // last claim; the day after the last one is day 1 again.
    public abstract class DailyRewardsCore : MonoBehaviour
    {
        public static readonly TimeSpan RewardPeriod = TimeSpan.FromDays(1);
        const string LastTimeKey = "NiobiumStudios.DailyRewards.LastRewardTime", LastDayKey = "NiobiumStudios.DailyRewards.LastReward";

        public TimeSpan debugTime;       // added to the clock (the debug buttons move time on)
        public bool keepOpen;
        public int availableReward;      // the day claimable now; 0: none
        public event Action<int> onClaimPrize;
        public event Action<bool, string> onInitialize;
        DateTime m_Now;

        // The number of days in the cycle.
        protected abstract int RewardCount { get; }

        public DateTime lastRewardTime
        {
            get
            {
                long ticks;
                return long.TryParse(PlayerPrefs.GetString(LastTimeKey, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)
                    ? new DateTime(ticks) : DateTime.MinValue;
            }
            set { PlayerPrefs.SetString(LastTimeKey, value.Ticks.ToString(CultureInfo.InvariantCulture)); }
        }

        // The last day claimed; 0: none yet.
        public int lastReward
        {
            get { return PlayerPrefs.GetInt(LastDayKey, 0); }
            set { PlayerPrefs.SetInt(LastDayKey, value); }
        }

        void Start() { RequestClaimWordClock(); }

        // Asks the world clock for the time; onInitialize(error, message) tells the answer.
        public void RequestClaimWordClock()
        {
            WorldClockBuilder.Request(ok =>
            {
                if (this == null) return;
                if (ok) CheckRewards();
                var h = onInitialize;
                if (h != null) h(!ok, ok ? "" : "Could not reach the world clock");
            });
        }

        public void TickTime() { m_Now = WorldClockHost.Clock() + debugTime; }

        public void CheckRewards()
        {
            TickTime();
            int last = lastReward;
            if (last <= 0 || lastRewardTime == DateTime.MinValue) availableReward = 1;
            else if (m_Now - lastRewardTime >= RewardPeriod) availableReward = last >= RewardCount ? 1 : last + 1;
            else availableReward = 0;
        }

        public void ClaimPrize()
        {
            CheckRewards();
            if (availableReward <= 0) { Debug.LogWarning("Daily reward: nothing to claim yet"); return; }
            int day = availableReward;
            lastReward = day;
            lastRewardTime = m_Now;
            availableReward = 0;
            var h = onClaimPrize;
            if (h != null) h(day);
        }

        // Time until the next reward is due (zero or less: due now).
        public TimeSpan GetTimeDifference()
        {
            TickTime();
            var last = lastRewardTime;
            return last == DateTime.MinValue || lastReward <= 0 ? TimeSpan.Zero : last + RewardPeriod - m_Now;
        }

        public string GetFormattedTime(TimeSpan span)
        {
            if (span < TimeSpan.Zero) span = TimeSpan.Zero;
            return string.Format(CultureInfo.InvariantCulture, "{0:D2}:{1:D2}:{2:D2}", (int)span.TotalHours, span.Minutes, span.Seconds);
        }

        // Forgets all claims.
        public void Reset()
        {
            PlayerPrefs.DeleteKey(LastTimeKey);
            PlayerPrefs.DeleteKey(LastDayKey);
            availableReward = 0;
        }
    }
}

namespace NiobiumStudios.Hosting
{
    public static class WorldClockHost
    {
        // Whether the world clock answers (false: claims fail as without internet), and what time it tells.
        public static bool Reachable = true;
        public static Func<DateTime> Clock = () => DateTime.Now;

        public static void Reset()
        {
            Reachable = true;
            Clock = () => DateTime.Now;
            WorldClockBuilder.currentState = WorldClockBuilder.State.NotInitialized;
        }
    }
}
