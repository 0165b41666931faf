/*
 * Runs the login screen, which shows a language-specific logo loaded from Resources and unloads
 * its texture one second after hiding. Guest login goes through a confirmation MessageView; its
 * confirm callback selects the Guest profile and hides the screen. The game-service button selects
 * the GameService profile without hiding.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    public class GameLoginView : View
    {
        public Image logoImage;
        [Space]
        public Sprite gameCenterSprite;
        public Image gameCenterImage;

        public override void Show(bool isOptionalTween = false)
        {
            // The asset name is CSDMain_ plus the current language code, for example CSDMain_en. A
            // missing asset yields a null sprite.
            logoImage.sprite = Resources.Load<Sprite>("CSDMain_" + LocalizationManager.CurrentLanguageCode);

            base.Show(isOptionalTween);
        }

        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);
            // The unload check runs 1 s after the hide starts, against whatever state the view has
            // by then.
            DOVirtual.DelayedCall(1f, () =>
            {
                // Nothing to unload when the view was shown again meanwhile (its new logo stays)
                // or an earlier hide already unloaded it.
                if (gameObject.activeSelf || !logoImage.sprite)
                {
                    return;
                }
                Sprite logo = logoImage.sprite;
                // The image is cleared before the texture is unloaded, so it no longer references
                // that texture. The next Show loads the logo again.
                logoImage.sprite = null;
                Resources.UnloadAsset(logo.texture);
            });
        }

        public override void Awake()
        {
            base.Awake();
        }

        private void GuestLogin()
        {
            Debug.Log("Login as Guest");
            Manager.GetManager<ProfileManager>().OnProfileSelect(ProfileType.Guest);
            Hide();
        }

        private void GuestLoginCancel()
        {
            Debug.Log("Guest login cancel");
        }

        public void OnLoginAsGuest()
        {
            GlobalUIManager.GetView<MessageView>().Show("GUEST LOGIN INFO", "GUEST LOGIN TITLE", 0, GuestLogin, GuestLoginCancel);
        }

        public void OnGameService()
        {
            Manager.GetManager<ProfileManager>().OnProfileSelect(ProfileType.GameService);
        }
    }
}
