/*
 * Hides the global loading view three seconds after Awake and keeps both driving HUDs pointed at
 * the current car. Whenever the gameplayCar runtime variable changes to a non-null object, its
 * VPVehicleSpecification is passed to InGameView and ChallengeModeGamePlayView.
 */
using System.Collections;
using System.Collections.Generic;
using FenteRel.ScriptableFramework.Variables;
using FenteRel.VPExtensions;
using UnityEngine;
namespace FenteRel.CSD.UI
{
    using Sirenix.OdinInspector;
    public class ChallengeModeUI : GamePlayUIManager
    {
        [FoldoutGroup("Properties")]
        [LabelText("Gameplay Car Container")]
        public GameObjectVariableRuntime gameplayCar;

        public override void Awake()
        {
            base.Awake();
            // The delay runs as a coroutine on this object. Deactivating the object within the 3 s
            // stops the coroutine, and the loading view stays up.
            StartCoroutine(WaitAndHideLoadingView());
        }
        public void OnEnable()
        {
            gameplayCar.OnValueChange.AddListener(OnCarValueChage);
        }
        public void OnDisable()
        {
            gameplayCar.OnValueChange.RemoveListener(OnCarValueChage);
        }

        IEnumerator WaitAndHideLoadingView()
        {
            yield return new WaitForSeconds(3);
            Manager.GlobalUIManager.HideView<LoadingView>();
        }

        void OnCarValueChage()
        {
            // The variable can change to null, so the HUDs are only updated when a car is present.
            if (gameplayCar.Value)
            {
                GetView<InGameView>().SetVehicle(gameplayCar.Value.GetComponent<VPVehicleSpecification>());
                GetView<ChallengeModeGamePlayView>().SetVehicle(gameplayCar.Value.GetComponent<VPVehicleSpecification>());
            }
        }
    }
}
