/*
 * Shows one of three environment-quality images and wipes from the old image to the new one when
 * the setting changes. InitSettingsEffect reads the starting index from the EnvironmentSettings it
 * is given, fills that image, hides the splitter and loads the sprites. SetNextEffect and
 * SetPreviousEffect step a private index and restart the wipe coroutine, which moves the splitter
 * from startPoint to endPoint. The index is read from the settings only at init, so it stays in
 * step only if each settings change is matched by one effect call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
	public class EnviromentQualityEffect : IGameSettingEffect
	{
		public Image[] enviromentQualityImages;
		public RectTransform imageSplitter;
		public float duration;
		public AnimationCurve curve;
		public Transform startPoint;
		public Transform endPoint;


		EnvironmentSettings m_environmentSettings;
		int currentEffectIndex = 0;
		Coroutine corotine;
		string prefix = "EnvironmentQuality/";

		public override void InitSettingsEffect(IGameSettings gameSetting)
		{
			base.InitSettingsEffect(gameSetting);

			m_environmentSettings = (EnvironmentSettings)gameSetting;

			currentEffectIndex = m_environmentSettings.currentSettingsIndex;

			// The starting image is shown fully filled; the others keep whatever fill the scene
			// gives them until the first wipe clears them.
			enviromentQualityImages[currentEffectIndex].fillAmount = 1.0f;

			imageSplitter.gameObject.SetActive(false);

			LoadSprites();
		}

		public override void SetNextEffect()
		{
			int prevFillIndex = currentEffectIndex;
			AddIndex(1);

			if (corotine != null)
			{
				StopCoroutine(corotine);
			}

			// Restarting stops any running wipe, so rapid presses jump straight to the newest pair
			// of images.
			corotine = StartCoroutine(FillAnimation(prevFillIndex));
		}

		public override void SetPreviousEffect()
		{
			int prevFillIndex = currentEffectIndex;
			AddIndex(-1);
			if (corotine != null)
			{
				StopCoroutine(corotine);
			}

			corotine = StartCoroutine(FillAnimation(prevFillIndex));
		}

		void LoadSprites()
		{
			// Needs at least three images: slots 0, 1 and 2 take the Low, Medium and High sprites
			// from Resources.
			enviromentQualityImages[0].sprite = LoadSprite(prefix + "Low");
			enviromentQualityImages[1].sprite = LoadSprite(prefix + "Medium");
			enviromentQualityImages[2].sprite = LoadSprite(prefix + "High");

		}

		/// <summary>
		/// Wraps in both directions; with three images, 0 - 1 gives -1, which becomes 2, and 2 + 1
		/// gives 3, and 3 % 3 gives 0.
		/// </summary>
		void AddIndex(int value)
		{
			currentEffectIndex += value;
			if (currentEffectIndex < 0)
			{
				currentEffectIndex = enviromentQualityImages.Length - 1;
			}

			currentEffectIndex = currentEffectIndex % enviromentQualityImages.Length;
		}

		IEnumerator FillAnimation(int fillOutIndex)
		{
			float i = 0.0f;
			float rate = (1.0f / duration);
			imageSplitter.gameObject.SetActive(true);

			// A wipe stopped midway leaves its images part-filled; only this wipe's two show.
			foreach (Image image in enviromentQualityImages)
			{
				image.fillAmount = 0.0f;
			}

			// Opposite fill origins let the outgoing image shrink from one side while the incoming
			// image grows from the other.
			enviromentQualityImages[fillOutIndex].fillOrigin = 1;
			enviromentQualityImages[currentEffectIndex].fillOrigin = 0;

			while (i < 1.0f)
			{
				// The progress i can pass 1 on the last frame, and that frame still evaluates the
				// curve with it.
				i += Time.deltaTime * rate;

				enviromentQualityImages[fillOutIndex].fillAmount = 1.0f - curve.Evaluate(i);

				imageSplitter.position = Vector3.Lerp(startPoint.position, endPoint.position, curve.Evaluate(i));

				// Both images and the splitter read the same curve value, so the splitter stays on
				// the seam between them.
				enviromentQualityImages[currentEffectIndex].fillAmount = (curve.Evaluate(i));

				yield return 0;
			}

			imageSplitter.gameObject.SetActive(false);
			// Clearing the handle lets the next change skip StopCoroutine.
			corotine = null;
		}
	}
}
