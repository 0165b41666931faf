/*
 * Implements the controls settings screen, backed by the DataManager.GameSettingsData dictionary
 * and the four keys read below. Start applies the saved controller mode and control types to
 * VehicleInputManager. Show re-reads the dictionary, lets each mode element select itself from it,
 * and sets Time.timeScale to targetTimeScale. The change handlers write new values into the
 * dictionary. Hide then restores time scale 1, applies the edited values to the input manager,
 * assigns the dictionary back to DataManager and raises OnControlsBack.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using FenteRel.VPExtensions;
using UnityEngine;
using UnityEngine.Events;

namespace FenteRel.CSD.UI
{
    using CarController = VehicleInputManager;
    [System.Serializable]
    public class OnControlSettingComplet : UnityEvent<int, SteerControlType, ThrottleControlType, GearControlType> { }
    public class ControlsView : View
    {
        [FoldoutGroup("Control View Elements")]
        public float targetTimeScale = 0;
        [FoldoutGroup("Control View Elements")]
        public ControlsElementOptions controlOptions;
        [FoldoutGroup("Control View Elements")]
        public ControlsElement[] controlModes;

        [FoldoutGroup("Control View Events")]
        public OnControlSettingComplet onControlChangedEvent;
        [SerializeField] Dictionary<string, int> gameSettings;

        /// <summary>
        /// The event is static and shared by every ControlsView, so listeners stay attached until
        /// they remove themselves.
        /// </summary>
        internal static UnityEvent OnControlsBack = new UnityEvent();
        #region Unity Method
        public override void Start()
        {
            base.Start();
            gameSettings = DataManager.GameSettingsData;
            // All four keys must exist in the dictionary; a missing key makes the indexer throw
            // KeyNotFoundException.
            Manager.GetManager<VehicleInputManager>().InitializeControl(gameSettings["SelectedGameControllerMode"], (SteerControlType)gameSettings["SelectedSteeringControl"], (ThrottleControlType)gameSettings["SelectedThrottleControl"], (GearControlType)gameSettings["SelectedGearControl"]);
        }
        #endregion
        #region Show-Hide
        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);
            gameSettings = DataManager.GameSettingsData;
            for (int i = 0; i < controlModes.Length; i++)
            {
                controlModes[i].Initialize(gameSettings["SelectedGameControllerMode"], gameSettings["SelectedSteeringControl"], gameSettings["SelectedThrottleControl"], gameSettings["SelectedGearControl"]);
            }
            Time.timeScale = targetTimeScale;
        }
        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);
            Time.timeScale = 1;
            // Hide reads gameSettings, so it relies on Start or Show having filled it first.
            Manager.GetManager<VehicleInputManager>().InitializeControl(gameSettings["SelectedGameControllerMode"], (SteerControlType)gameSettings["SelectedSteeringControl"], (ThrottleControlType)gameSettings["SelectedThrottleControl"], (GearControlType)gameSettings["SelectedGearControl"]);

            DataManager.GameSettingsData = gameSettings;
            // The event is raised last, so listeners such as the challenge HUD run after the time
            // scale and the settings are restored.
            OnControlsBack.Invoke();
        }
        #endregion
        #region Control Methods
        public void OnGameControllerModeChanged(int mode)
        {
            // These handlers take the int and enum types of the element and option events. Enums
            // are stored as their int values.
            gameSettings["SelectedGameControllerMode"] = mode;
        }
        public void OnSteerinControlChangeEvent(SteerControlType type)
        {
            gameSettings["SelectedSteeringControl"] = (int)type;
        }
        public void OnThrottleControlChangeEvent(ThrottleControlType type)
        {
            gameSettings["SelectedThrottleControl"] = (int)type;
        }
        public void OnGearControlChangeEvent(GearControlType type)
        {
            gameSettings["SelectedGearControl"] = (int)type;
        }
        #endregion
    }
}
