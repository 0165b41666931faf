/*
 * Plays a looping sound-icon animation while enabled: the second image fades toward transparent
 * and the third slides left along the curve. Each cycle has a random length, and a random pause
 * follows it. Init sets up the transparent colour and loads three sprites from Resources.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
	public class SoundEffect : IGameSettingEffect
	{
		public Image[] soundImages;
		/// <summary>
		/// These are read as min and max ranges in seconds, for the cycle length and for the pause
		/// between cycles.
		/// </summary>
		public Vector2 randomDuration;
		public Vector2 randomWait;
		public AnimationCurve curve;
		Coroutine corotine;
		Color alphaColor;
		string prefix = "Sound/";
		Color color = Color.white;
		void OnEnable()
		{
			corotine = StartCoroutine(SoundAnimation());
		}

		void OnDisable()
		{
			StopCoroutine(corotine);
		}

		public override void InitSettingsEffect(IGameSettings gameSetting)
		{
			base.InitSettingsEffect(gameSetting);
			alphaColor = color;
			// Both colours are white; they differ only in alpha, so the lerp only fades the image.
			alphaColor.a = 0.0f;

			LoadSprites();
		}

		void LoadSprites()
		{
			// Needs at least three images, because slots 0, 1 and 2 are loaded and animated.
			soundImages[0].sprite = LoadSprite(prefix + "Sound1");
			soundImages[1].sprite = LoadSprite(prefix + "Sound2");
			soundImages[2].sprite = LoadSprite(prefix + "Sound3");
		}

		IEnumerator SoundAnimation()
		{
			while (true)
			{
				float i = 0.0f;
				float rate = (1.0f / Random.Range(randomDuration.x, randomDuration.y));

				while (i < 1.0f)
				{
					i += Time.deltaTime * rate;

					soundImages[1].color = Color.Lerp(color, alphaColor, curve.Evaluate(i));
					// The offset reaches two units left when the curve is at 1.
					soundImages[2].rectTransform.localPosition = Vector3.left * 2 * curve.Evaluate(i);

					yield return 0;
				}

				yield return new WaitForSeconds(Random.Range(randomWait.x, randomWait.y));
			}
		}
	}
}
