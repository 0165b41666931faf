/*
 * Blinks blickImage endlessly while the object is enabled, driving its alpha along the curve over
 * duration seconds per cycle. Init copies the image's colour so that only the alpha changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
	public class NicknameEffect : IGameSettingEffect
	{
		public Image blickImage;
		public AnimationCurve curve;
		public float duration;
		Coroutine corotine;
		Color color = Color.white;

		void OnEnable()
		{
			// A new blink loop starts on each enable and is stopped on disable.
			corotine = StartCoroutine(BlinkAnimation());
		}

		void OnDisable()
		{
			StopCoroutine(corotine);
		}

		public override void InitSettingsEffect(IGameSettings gameSetting)
		{
			base.InitSettingsEffect(gameSetting);
			// Keeps the image's own RGB; the loop then overwrites only the alpha.
			color = blickImage.color;
		}

		IEnumerator BlinkAnimation()
		{
			while (true)
			{
				float i = 0.0f;
				float rate = (1.0f / duration);

				while (i < 1.0f)
				{
					i += Time.deltaTime * rate;

					color.a = (curve.Evaluate(i));

					blickImage.color = color;

					yield return 0;
				}

				// Adds one extra frame between cycles before the loop restarts from zero.
				yield return 0;
			}
		}
	}
}
