using System.Collections.Generic;
using I2.Loc;
using TMPro;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Shows the order in which the players of a climbing challenge take their turns.
    /// </summary>
    public class ClimbingChallengePlayersView : View
    {
        /// <summary>
        /// One label per turn; labels past the player count are hidden.
        /// </summary>
        public List<TMP_Text> playerNameTexts;

        public void SetPlayers(string[] playerNames)
        {
            for (int i = 0; i < playerNameTexts.Count; i++)
            {
                bool used = i < playerNames.Length;
                playerNameTexts[i].gameObject.SetActive(used);
                if (used)
                {
                    playerNameTexts[i].text = (i + 1) + ". " + LocalizationManager.ApplyRTLfix(playerNames[i]);
                }
            }
        }
    }
}
