/*
 * Shows one player's slot in an auto-join room: either a known player's name and car preview, or a
 * "searching" animation. StartRenderAnimation cycles the parent view's car renders with fades
 * until SetOpponentData sets mainSpriteReceived. Once that flag is set, the current render
 * finishes fading out, FadeInOutMain shows the opponent's name and car, and the cycle stops.
 * GetPreviewSprite writes carName as a side effect, so callers must call it before reading
 * carName.
 */
using Photon;
using Sirenix.Serialization;
using System.Collections;
using FenteRel.CSD.Data;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace FenteRel.CSD.UI
{
    public class AutoJoinPlayerItem : View
    {
        public AutoJoinRoomView autoJoinRoomView;
        public TMP_Text playerNameTextStatic;
        public TMP_Text playerNameText;
        public TMP_Text carNameText;
        public Image playerCarImage;

        /// <summary>
        /// Opponent data stored by SetOpponentData and applied later by FadeInOutMain.
        /// </summary>
        internal string playerId;
        internal int carID;
        internal string playerName;
        private string carName;
        /// <summary>
        /// Checked after each render fade; true switches the cycle to the opponent's car.
        /// StartRenderAnimation resets it to false.
        /// </summary>
        public bool mainSpriteReceived = false;

        /// <summary>
        /// Maps fade progress from 0 to 1 onto alpha in every fade loop.
        /// </summary>
        public AnimationCurve curve;

        public override void Awake()
        {
            base.Awake();
            // Supplies carRenderers, the sprites cycled while searching.
            autoJoinRoomView = GetComponentInParent<AutoJoinRoomView>();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            playerNameTextStatic.gameObject.SetActive(false);
            playerNameText.gameObject.SetActive(true);
        }

        public void SetPlayer(PhotonPlayer player, int carID)
        {
            playerNameTextStatic.gameObject.SetActive(false);
            playerNameText.gameObject.SetActive(true);
            playerNameText.text = I2.Loc.LocalizationManager.ApplyRTLfix(player.NickName, 0, true);

            // Must run before the next line, since GetPreviewSprite is what fills carName.
            playerCarImage.sprite = GetPreviewSprite(carID);
            carNameText.text = carName;
        }

        public void SetOpponentData(string name, int carID)
        {
            this.carID = carID;
            this.playerName = name;
            this.mainSpriteReceived = true;
        }

        /// <summary>
        /// Looks up the car config and caches its visual name in carName. The sprite path is
        /// config.carName + "/Renders/UI/" + previewSprite, so car "A" with preview "p" loads
        /// "A/Renders/UI/p" from Resources.
        /// </summary>
        public Sprite GetPreviewSprite(int carID)
        {
            CarConfig config = View.DataManager.carContainer.GetCarConfig(carID);
            carName = config.carNameVisual;
            return Resources.Load<Sprite>(config.carName + "/Renders/UI/" + config.previewSprite);
        }

        public void StartRenderAnimation()
        {
            playerNameTextStatic.gameObject.SetActive(true);
            playerNameText.gameObject.SetActive(false);

            playerNameTextStatic.GetComponent<I2.Loc.Localize>().SetTerm("SEARCHING");
            carNameText.GetComponent<I2.Loc.Localize>().SetTerm("SEARCHING");
            mainSpriteReceived = false;
            // Stopping by name halts any earlier cycle and fade, so only one animation drives the
            // image and texts.
            StopCoroutine("FadeInOutRender");
            StopCoroutine("AnimateCarRenderer");
            StartCoroutine("AnimateCarRenderer");

        }

        IEnumerator AnimateCarRenderer()
        {
            foreach (Sprite render in autoJoinRoomView.carRenderers)
            {
                playerCarImage.sprite = render;

                // Waits for this render to fade fully in and out before checking for the opponent.
                yield return StartCoroutine("FadeInOutRender");

                if (mainSpriteReceived)
                {
                    yield return StartCoroutine("FadeInOutMain");
                    // Ends the cycle here, so the loop does not continue and restart it.
                    StopCoroutine("AnimateCarRenderer");
                }
                

            }

            // Reaching the end of the list with no opponent restarts from the first render, so the
            // searching loop repeats until stopped.
            StartCoroutine("AnimateCarRenderer");
        }


        IEnumerator FadeInOutRender()
        {
            float i = 0;
            // At rate 2, i reaches 1 after about 0.5 seconds of frames, so each render takes
            // roughly 0.1 + 0.5 + 0.5 seconds.
            float rate = 2f;
            yield return new WaitForSeconds(0.1f);
            while (i < 1f)
            {
                
                i += rate * Time.deltaTime;
                var textColor = playerNameTextStatic.color;
                var c = playerCarImage.color;
                c.a = Mathf.Lerp(0, 1, curve.Evaluate(i));
                // The texts copy the image's alpha so the whole slot fades together.
                textColor.a = c.a;
                playerCarImage.color = c;
                playerNameTextStatic.color = textColor;
                carNameText.color = textColor;
                yield return null;

            }

            i = 0;

            while (i < 1f)
            {

                i += rate * Time.deltaTime;
                var textColor = playerNameTextStatic.color;
                var c = playerCarImage.color;
                c.a = Mathf.Lerp(1, 0, curve.Evaluate(i));
                textColor.a = c.a;
                playerCarImage.color = c;
                playerNameTextStatic.color = textColor;
                carNameText.color = textColor;
                yield return null;
            }
        }

        /// <summary>
        /// Swaps the static label for the real name text and loads the opponent's car, then fades
        /// it in over about 0.5 seconds without fading back out.
        /// </summary>
        IEnumerator FadeInOutMain()
        {

            playerNameTextStatic.gameObject.SetActive(false);
            playerNameText.gameObject.SetActive(true);
            playerNameText.text = I2.Loc.LocalizationManager.ApplyRTLfix(playerName, 0, true);

            playerCarImage.sprite = GetPreviewSprite(carID);
            carNameText.text = carName;

            float i = 0;
            float rate = 2f;
            while (i < 1f)
            {

                i += rate * Time.deltaTime;
                var textColor = playerNameText.color;
                var c = playerCarImage.color;
                c.a = Mathf.Lerp(0, 1, curve.Evaluate(i));
                playerCarImage.color = c;
                textColor.a = c.a;
                playerNameText.color = textColor;
                carNameText.color = textColor;
                yield return null;

            }

            // Stops the render cycle that started this fade.
            StopCoroutine("AnimateCarRenderer");

        }
    }
}
