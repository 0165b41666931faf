/*
 * Texture quality preview with three images, one per quality. Each step plays a wipe: the old
 * image empties, the new one fills and a splitter bar moves from startPoint to endPoint. Its own
 * index wraps the same way TextureQualitySettings does, so the two stay aligned.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    public class TextureQualityEffect : IGameSettingEffect
    {
        public Image[] textureQualityImages;
        public RectTransform imageSplitter;
        public float duration;
        public AnimationCurve curve;
        public Transform startPoint;
        public Transform endPoint;

        private TextureQualitySettings m_textureQualitySettings;
        private string prefix = "TextureQuality/";
        private int currentEffectIndex;
        private Coroutine corotine;

        public override void InitSettingsEffect(IGameSettings gameSetting)
        {
            base.InitSettingsEffect(gameSetting);
            m_textureQualitySettings = (TextureQualitySettings)gameSetting;

            currentEffectIndex = m_textureQualitySettings.currentSettingsIndex;
            // Only the current image is filled here; the others keep whatever fill they already
            // had.
            textureQualityImages[currentEffectIndex].fillAmount = 1f;
            imageSplitter.gameObject.SetActive(false);

            LoadSprites();
        }

        public override void SetNextEffect()
        {
            // Remembered before AddIndex so the animation knows which image to empty.
            int fillOutIndex = currentEffectIndex;

            AddIndex(1);

            // A running wipe is stopped before a new one starts, so two never run at once.
            if (corotine != null)
            {
                StopCoroutine(corotine);
            }

            corotine = StartCoroutine(FillAnimation(fillOutIndex));
        }

        public override void SetPreviousEffect()
        {
            int fillOutIndex = currentEffectIndex;

            AddIndex(-1);

            if (corotine != null)
            {
                StopCoroutine(corotine);
            }

            corotine = StartCoroutine(FillAnimation(fillOutIndex));
        }

        private void LoadSprites()
        {
            // Needs at least three images; LoadSprite receives paths built as prefix + quality
            // name.
            textureQualityImages[0].sprite = LoadSprite(prefix + "Low");
            textureQualityImages[1].sprite = LoadSprite(prefix + "Medium");
            textureQualityImages[2].sprite = LoadSprite(prefix + "High");
        }

        private void AddIndex(int value)
        {
            currentEffectIndex += value;
            // Wraps both ways: with 3 images, 0 - 1 becomes 2, and 2 + 1 becomes 3 % 3 = 0.
            if (currentEffectIndex < 0)
            {
                currentEffectIndex = textureQualityImages.Length - 1;
            }
            currentEffectIndex = currentEffectIndex % textureQualityImages.Length;
        }

        private IEnumerator FillAnimation(int fillOutIndex)
        {
            float i = 0f;
            // i reaches 1 after about duration seconds, e.g. a duration of 0.5 gives rate 2.
            float rate = 1f / duration;

            imageSplitter.gameObject.SetActive(true);

            // Opposite fill origins make the old image shrink toward one side while the new one
            // grows in from the other.
            textureQualityImages[fillOutIndex].fillOrigin = 1;
            textureQualityImages[currentEffectIndex].fillOrigin = 0;

            while (i < 1)
            {
                i += Time.deltaTime * rate;

                textureQualityImages[fillOutIndex].fillAmount = 1f - curve.Evaluate(i);
                imageSplitter.position = Vector3.Lerp(startPoint.position, endPoint.position, curve.Evaluate(i));
                textureQualityImages[currentEffectIndex].fillAmount = curve.Evaluate(i);

                yield return 0;
            }

            imageSplitter.gameObject.SetActive(false);
            corotine = null;
        }
    }
}
