/*
 * Base MonoBehaviour for settings effects. It loads sprites from Resources by path, releases an
 * image's texture, and provides virtual hooks. The base init deactivates the GameObject, so
 * subclasses that call it start hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
	public class IGameSettingEffect : MonoBehaviour
	{
		public Sprite LoadSprite(string prefix)
		{
			return Resources.Load<Sprite>(prefix);
		}

		public void UnloadSprite(Image image)
		{
			var readSprite = image.sprite;

			image.sprite = null;

			Resources.UnloadAsset(readSprite.texture);

		}

		public virtual void InitSettingsEffect(IGameSettings gameSetting)
		{
			gameObject.SetActive(false);
		}
		public virtual void TerminateSettingsEffect()
		{
		}

		public virtual void SetNextEffect()
		{

		}

		public virtual void SetPreviousEffect()
		{

		}
	}
}
