/*
 * Fills one player row of a room roster with the player's name, serial number and id.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    using Network = com.FenteRel.Network;
    public class PlayerView : View
    {
        public TMPro.TMP_Text userNameText;
        public TMPro.TMP_Text serialNoText;

        internal string playerId;


        /// <summary>
        /// serialNo is zero-based and shown plus one; activating the row here marks it as taken for
        /// AddPlayer's search for hidden rows, and playerId lets RemovePlayer find it again.
        /// </summary>
        public void SetPlayer(int serialNo, Network.NetworkPlayer player)
        {
            gameObject.SetActive(true);
            serialNoText.text = (serialNo + 1).ToString();
            userNameText.text = I2.Loc.LocalizationManager.ApplyRTLfix(player.Name);

            playerId = player.Id;
        }

    }
}
