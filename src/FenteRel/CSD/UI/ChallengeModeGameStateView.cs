/*
 * Shows an end-of-round message panel. Show(string) writes the message before showing, and OnOkay
 * leaves the Photon room and loads the garage scene.
 */
using FenteRel;
using TMPro;
using UnityEngine;

namespace FenteRel.CSD.UI
{
    public class ChallengeModeGameStateView : View
    {
        [SerializeField] public TMP_Text gameStateMessage;
        #region View
        /// <summary>
        /// The tween flag is ignored; the base Show always gets its default.
        /// </summary>
        public override void Show(bool isOptionalTween = false)
        {
            base.Show();
        }
        public void Show(string message)
        {
            gameStateMessage.text = message;
            Show();
        }
        #endregion

        #region Method
        public void OnOkay()
        {
            PhotonNetwork.LeaveRoom();
            Manager.SceneManager.LoadGarageScene();
        }
        #endregion
    }
}
