/*
 * Music-setting effect that takes all its behaviour from IGameSettingEffect.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace FenteRel.CSD.UI
{
	public class MusicEffect : IGameSettingEffect
	{
	}
}
