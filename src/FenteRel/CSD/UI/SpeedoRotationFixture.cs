/*
 * Each time the object is enabled, it resets the object's world rotation to identity 0.02 seconds
 * later, calling the method by name through Invoke.
 */
using FenteRel.ScriptableFramework;
using FenteRel.ScriptableFramework.Variables;
using UnityEngine;
using UnityEngine.UI;
using VacuumShaders.TerrainToMesh;

namespace FenteRel.CSD.UI
{
	public class SpeedoRotationFixture : MonoBehaviour
	{

		void OnEnable()
		{
			Invoke("SetRotation", 0.02f);
		}

		void SetRotation()
		{
			transform.rotation = Quaternion.identity;
		}
	}
}
