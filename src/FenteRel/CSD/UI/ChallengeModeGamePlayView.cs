/*
 * Drives the challenge-mode driving HUD. A countdown coroutine drains a timer image and a seconds
 * label over the round time read through ChallengeModeGameManager. When canShowBannerAd is set, a
 * banner ad is shown and hidden together with the view. The buttons hand the screen to the chat,
 * pause or controls views by hiding this one. Showing it again, through OnResumeGameEvent or the
 * static ControlsView.OnControlsBack event, restarts the countdown from the full round time.
 * SetVehicle, which ChallengeModeUI calls when the car changes, feeds the speedometer.
 */
using System.Collections;
using System.Collections.Generic;
using FenteRel.ScriptableFramework;
using FenteRel.VPExtensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    using DoTweenExtension = com.FenteRel.DOTweenExtension;
    public class ChallengeModeGamePlayView : View
    {
        private ChallengeModeGameManager m_ChallengeModeGameManager;
        /// <summary>
        /// The manager is fetched from Manager on first use, and again whenever the stored
        /// reference tests false. A value assigned through the setter is used until then.
        /// </summary>
        public ChallengeModeGameManager ChallengeModeGameManager
        {
            get
            {
                if (!m_ChallengeModeGameManager)
                {
                    m_ChallengeModeGameManager = Manager.GetManager<ChallengeModeGameManager>();
                }
                return m_ChallengeModeGameManager;
            }
            set
            {
                m_ChallengeModeGameManager = value;
            }
        }

        [SerializeField] public SpeedoMeterSuqare speedoMeter;
        [Space]
        [SerializeField] public TMP_Text gameTimeText;
        [SerializeField] public Image timerProgressImage;
        [Space]
        [SerializeField] public DoTweenExtension.UITweenOdin vehicleInputPanelTween;
        [SerializeField] public bool canShowBannerAd;
        #region Unity Method
        public override void OnEnable()
        {
            base.OnEnable();
            // The listener sits on a static event, so it is removed again in OnDisable. That keeps
            // a disabled view from being re-shown and stops the listener being added twice on
            // re-enable.
            ControlsView.OnControlsBack.AddListener(OnControlsBack);
        }

        public override void OnDisable()
        {
            base.OnDisable();
            ControlsView.OnControlsBack.RemoveListener(OnControlsBack);
        }
        public override void OnDestroy()
        {
            // The banner is also hidden when the view is destroyed without a Hide call.
            base.OnDestroy();
            if(canShowBannerAd)
                AdManager.HideBanner();
        }
        #endregion

        #region View
        public override void Show(bool isOptionalTween = false)
        {
            base.Show(false);
            // Stopping by name first leaves only one countdown running. A stop by string only
            // reaches coroutines started by the same string, so both calls use the name.
            StopCoroutine("GameTimer");
            StartCoroutine("GameTimer");
            if (canShowBannerAd)
                AdManager.ShowBanner();
        }
        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);
            if (canShowBannerAd)
                AdManager.HideBanner();
        }
        #endregion

        #region Methods
        public void SetVehicle(VPVehicleSpecification vehicle)
        {
            speedoMeter.SetVehicleSpecification(vehicle);
        }
        public void ToggleInputPanel(bool state)
        {
            if (state)
                vehicleInputPanelTween.PlayTweenIn();
            else
                vehicleInputPanelTween.PlayTweenOut();
        }

        IEnumerator GameTimer()
        {
            // The round time is truncated to whole seconds. For example, 60 gives a rate of 1/60,
            // so after 30 s of scaled time i is 0.5, the fill is 0.5 and the label reads 30.
            int totalTimeInSeconds = (int)ChallengeModeGameManager.GetRoundTime();
            float rate = 1.0f / totalTimeInSeconds;
            float i = 0.0f;
            timerProgressImage.color = Color.white;
            while (i < 1)
            {
                i += rate * Time.deltaTime;
                timerProgressImage.fillAmount = 1 - i;
                // The cast truncates toward zero, so the label counts down in whole seconds, and
                // the final step past 1 still shows 0.
                gameTimeText.text = ((int)(totalTimeInSeconds * (1 - i))).ToString();
                // The image turns red for the last quarter of the round, for example the final 15
                // s of a 60 s round. It goes back to white only when the countdown restarts.
                if (i > 0.75f) timerProgressImage.color = Color.red;
                // This waits one frame. Time.deltaTime is scaled, so a time scale of 0 freezes the
                // countdown.
                yield return 0;
            }
        }
        #endregion

        #region Button Methods
        public void OnChatButton()
        {
            Hide();
            UIManager.GetView<ChattingView>().Show(this);
        }
        public void OnPauseClick()
        {
            UIManager.GetView<PauseView>().Show();
            Hide();
        }
        public void OnResumeGameEvent()
        {
            Show();
        }
        public void OnControlClick()
        {
            UIManager.GetView<ControlsView>().Show();
            Hide();
        }
        #endregion
        #region Events Methods
        /// <summary>
        /// ControlsView.Hide raises this event after it restores the time scale and applies the
        /// settings.
        /// </summary>
        void OnControlsBack()
        {
            Show();
        }
        #endregion
    }
}
