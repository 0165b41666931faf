using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// One player's row in the climbing challenge results: name, distance climbed and time taken,
    /// each with a bar against its maximum.
    /// </summary>
    public class ClimbingChallengePlayerStatsView : View
    {
        public TMP_Text playerNameText;
        public TMP_Text distanceText;
        public TMP_Text timeText;
        public Image distanceBar;
        public Image timeBar;

        /// <summary>
        /// The game state of the player this row shows.
        /// </summary>
        public ChallengeModeGameState state;

        public void Initialize(string playerName, float distance, float time, int maxDistance, float maxTime)
        {
            playerNameText.text = LocalizationManager.ApplyRTLfix(playerName);
            distanceText.text = Mathf.RoundToInt(distance) + "m";
            timeText.text = time.ToString("00.00") + "s";
            distanceBar.fillAmount = Mathf.Clamp01(distance / maxDistance);
            timeBar.fillAmount = Mathf.Clamp01(time / maxTime);
        }
    }
}
