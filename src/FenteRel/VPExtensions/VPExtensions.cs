/*
 * Turns player input from either a desktop-style module or on-screen mobile controls into integer
 * values on a vehicle's data bus, and gives other code gear, ignition and engine control.
 * VehicleInputManager picks one VehicleInput module in Awake, reads button and key edges in
 * Update, then in FixedUpdate shapes steering, throttle, brake, clutch and handbrake and writes
 * them into the input channel, scaled by 10000. External float fields can be mixed into the
 * player's values or, with overrideExternalInputs, replace them. MobileInput reads
 * ControlButtonView arrays plus swipe, wheel or tilt steering, and shows or hides UI tween groups
 * according to the engine state held by the manager. InitVehicle must run before any bus access,
 * since every read and write goes through the vehicle reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using FenteRel.CSD;
using Sirenix.OdinInspector;
using DOTweenExtension = com.FenteRel.DOTweenExtension;

namespace FenteRel.VPExtensions
{
	public class VehicleInputManager : FenteRel.CSD.Manager
	{
		public delegate void OnChangeGear(bool isIncrease);
		/// <summary>
		/// Static, so every subscriber hears gear changes from any manager instance; raised by
		/// IncreasetGear and DecreaseGear after the slot is written, even when the clamp left the
		/// gear unchanged.
		/// </summary>
		public static event OnChangeGear onChangeGear;

		public delegate void OnEngineToggel(bool isStarted);
		/// <summary>
		/// Raised whenever IsEngineStarted is assigned, which ToggelEngine does once its ignition
		/// sequence ends.
		/// </summary>
		public static event OnEngineToggel onEngineToggel;

		// Data bus channels and slots
		const int ChannelInput = 0;
		const int ChannelVehicle = 1;
		const int ChannelAids = 2;

		const int InputSteer = 0;
		const int InputThrottle = 1;
		const int InputBrake = 2;
		const int InputHandbrake = 3;
		const int InputClutch = 4;
		const int InputManualGear = 5;
		const int InputAutomaticGear = 6;
		const int InputCommand = 8;
		const int InputIgnitionKey = 9;

		const int VehicleSpeed = 0;
		const int VehicleAutomaticGears = 3;
		const int VehicleGear = 11;

		const int AidsDriveline = 1;

		/// <summary>
		/// Values written to the automatic gear selector slot.
		/// </summary>
		const int AutoGearReverse = 2;
		const int AutoGearNeutral = 3;
		const int AutoGearDrive = 4;

		const int DrivelineDefault = 0;
		const int DrivelineUnlocked = 2;

		public VehiclePhysics.VPVehicleController vehicle;
		public MobileInput mobileInput;
		public PCInput pcInput;

		[Space(10)]
		public bool progressiveSteerMode;

		[Range(0.0f, 1.0f)]
		[Space(10)]
		public float externalThrottle;
		/// <summary>
		/// When set, externalThrottle is subtracted instead of added, so throttle can go below zero
		/// in both throttle modes.
		/// </summary>
		public bool reverse;

		[Range(0.0f, 1.0f)]
		public float externalBrake;

		[Range(0.0f, 1.0f)]
		public float externalHandbrake;

		[Range(-1.0f, 1.0f)]
		public float externalSteer;

		[Range(0.0f, 1.0f)]
		public float externalClutch;

		public bool isAutoIgnite;

		public ThrottleAndBrakeMode throttleAndBrakeMode = ThrottleAndBrakeMode.AutoForwardAndReverse;
		[FormerlySerializedAs("autoApplyBrakeOnBackwards")]
		public bool brakeOnThrottleBackwards = true;
		public bool applyClutchOnHandbrake = true;
		[FormerlySerializedAs("unlockTranmissionOnHandbrake")]
		public bool unlockDrivelineOnHandbrake = true;
		[Range(0.01f, 1.0f)]
		public float movementRate = 0.25f;
		[Range(0.0f, 1.0f)]
		public float autoCenterRate = 0.01f;

		[Space(10)]
		public bool enableResetVehicle = true;
		public KeyCode resetVehicleKey = KeyCode.Return;

		/// <summary>
		/// Toggled by Ctrl plus the handbrake button; while true, brake and handbrake are held at
		/// full and the automatic forward/reverse switching is skipped.
		/// </summary>
		bool m_handbrakeLock;
		/// <summary>
		/// Set with OR in Update and cleared at the end of each fixed step, so a press seen in any
		/// frame between two physics steps is kept until one consumes it.
		/// </summary>
		bool m_handbrakeButtonDown;
		bool m_doResetVehicle;
		/// <summary>
		/// Smoothed steering position for progressive mode, carried between fixed steps and reset
		/// to zero on enable.
		/// </summary>
		float m_steerValue;
		VehicleInput m_currentInput;

		public enum IgnitionKey
		{
			Off,
			Drive,
			Ignite
		}
		/// <summary>
		/// Written to the bus as its enum value minus one: Off gives -1, Drive gives 0, Ignite
		/// gives 1.
		/// </summary>
		IgnitionKey externalIgnition;

		
		bool _isAutoShiftGear;
		bool _IsEngineStarted;
		/// <summary>
		/// When true, the bus receives the external fields alone, and they are written even while
		/// player input is disabled.
		/// </summary>
		public bool overrideExternalInputs;
		/// <summary>
		/// Last shaped values; ResetInput clears them and the next enabled fixed step recomputes
		/// them.
		/// </summary>
		float steerInput;
		float throttleInput;
		float brakeInput;
		float handbrakeInput;
		float clutchInput;
		bool m_inputEnabled = true;

		/// <summary>
		/// Invoked from the IsAutoShiftGear setter with the new value, before the gearbox is
		/// reconfigured.
		/// </summary>
		internal CSD.Utility.UnityEventBool AutoShiftChange = new CSD.Utility.UnityEventBool();

		public enum ThrottleAndBrakeMode
		{
			ThrottleAndBrake,
			AutoForwardAndReverse
		}

		public static void RaiseOnChangeGear(bool isIncrease)
		{
			if(onChangeGear != null)
				onChangeGear(isIncrease);
		}

		private void RaiseOnEngineToggel(bool isStarted)
		{
			if(onEngineToggel != null)
				onEngineToggel(isStarted);
		}

		public bool IsInputEnabled { get { return m_inputEnabled; } }

		public bool IsAutoShiftGear { 
			get => _isAutoShiftGear; 
			set {
				_isAutoShiftGear = value;
				AutoShiftChange.Invoke(_isAutoShiftGear);
				// Every assignment, even of the same value, puts both gear slots back to neutral
				// through SetupGearSystem, which does nothing while vehicle is unset.
				SetupGearSystem();
			}
		}

		public bool IsEngineStarted { 
			get=> _IsEngineStarted; 
			set {
				_IsEngineStarted = value;
				RaiseOnEngineToggel(_IsEngineStarted);
			}
		}

        public float Throttle { 
			get {
				if(vehicle)
				{
					// The slot holds throttle times 10000, so it is divided by the same factor
					// here; a stored 2500 becomes 0.25.
					return vehicle.data.Get(ChannelInput, InputThrottle) / 10000f;
				}
				return 0;
			}
		}

        public override void Awake()
        {
			base.Awake();
			// Chooses the input module once; Update and FixedUpdate skip all work until
			// m_currentInput is set.
			SetupInputModule();
		}

		private bool IsEditorOrStandalone()
		{
            // Only Windows and macOS editors and players count; every other platform falls through
            // to mobileInput.
            return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer;
        }

		void OnEnable()
		{
			// Each enable starts with the handbrake unlocked, no pending press or reset, and the
			// wheel centred.
			m_handbrakeLock = false;
			m_handbrakeButtonDown = false;
			m_doResetVehicle = false;
			m_steerValue = 0.0f;
			
		}

		void FixedUpdate()
		{
			// Player input wins whenever enabled; the override branch runs only while input is
			// disabled, so the vehicle is then driven by the external fields alone.
			if (vehicle && m_currentInput &&  m_inputEnabled)
			{
				FixedUpdateVehicleInput();
			}
			else if (vehicle && m_currentInput && overrideExternalInputs)
			{
				SetPredefineInputs();
			}
		}

		void Update()
		{
			if (vehicle && m_currentInput && m_inputEnabled)
			{
				UpdateVehicleInput();
			}
		}

		/// <summary>
		/// Writes the five axes scaled by 10000, e.g. externalBrake 0.35 becomes 3500, plus the
		/// ignition state; gear slots are left as they are.
		/// </summary>
		void SetPredefineInputs()
		{
			int[] inputs = vehicle.data.Get(ChannelInput);
			inputs[InputSteer] = (int)(externalSteer * 1e4f);
			inputs[InputThrottle] = (int)(externalThrottle * 1e4f);
			inputs[InputBrake] = (int)(externalBrake * 1e4f);
			inputs[InputHandbrake] = (int)(externalHandbrake * 1e4f);
			inputs[InputClutch] = (int)(externalClutch * 1e4f);
			inputs[InputIgnitionKey] = (int)externalIgnition - 1;
		}

		void SetupInputModule()
		{
			// Both pcInput and mobileInput must be assigned, because the one not chosen is
			// disabled through its reference.
			if (IsEditorOrStandalone())
			{
				m_currentInput = pcInput;
				mobileInput.enabled = false;
			}
			else
			{
				m_currentInput = mobileInput;
				pcInput.enabled = false;
			}
		}

		void SetupIgnitionState()
        {
            if(isAutoIgnite)
				externalIgnition = IgnitionKey.Drive;
            else
				externalIgnition = IgnitionKey.Off;
		}

		void SetupGearSystem()
        {
            if(vehicle)
            {
				vehicle.gearbox.autoShift = IsAutoShiftGear;
				int[] inputs = vehicle.data.Get(ChannelInput);
				// Both the manual gear slot and the automatic selector go to neutral.
				inputs[InputManualGear] = 0;
				inputs[InputAutomaticGear] = AutoGearNeutral;
			}
		}

		void FixedUpdateVehicleInput()
		{
			// Either Control key acts as the modifier that, together with a handbrake press,
			// toggles the handbrake lock further down.
			bool shiftMod = GetKey(KeyCode.LeftControl) || GetKey(KeyCode.RightControl);

			int[] inputs = vehicle.data.Get(ChannelInput);
			int[] misc = vehicle.data.Get(ChannelVehicle);
			int[] drivingAids = vehicle.data.Get(ChannelAids);

			// STEERING:
			//
			if (progressiveSteerMode)
			{
				// External steer is added to the raw axis and clamped, e.g. raw 0.8 plus external
				// 0.5 gives 1.0.
				steerInput = Mathf.Clamp(GetSteerAxisRawInput() + externalSteer, -1.0f, 1.0f);
				steerInput = Mathf.Clamp(steerInput, -1.0f, 1.0f);

				// Below 0.01 the input counts as released and the wheel drifts back toward centre
				// at autoCenterRate per second.
				if (Mathf.Abs(steerInput) < 0.01f)
				{
					m_steerValue = Mathf.MoveTowards(m_steerValue, 0.0f, autoCenterRate * Time.deltaTime);
				}
				else if (Mathf.Sign(m_steerValue) == Mathf.Sign(steerInput))
				{
					// Same direction as the current position: move toward full lock at
					// movementRate per second; with 0.25 and a 0.02 s step that is 0.005 per step,
					// about 4 s from centre to lock. Mathf.Sign returns 1 for zero, so from centre
					// a right input lands here and a left input takes the next branch.
					m_steerValue = Mathf.MoveTowards(m_steerValue, Mathf.Sign(steerInput), movementRate * Time.deltaTime);
				}
				else
				{
					// Opposite direction: both rates add, so counter-steering crosses back faster
					// than steering out.
					m_steerValue = Mathf.MoveTowards(m_steerValue, Mathf.Sign(steerInput), (autoCenterRate + movementRate) * Time.deltaTime);
				}

				steerInput = m_steerValue;
			}
			else
			{
				// Without progressive mode the module's smoothed axis is used directly and
				// m_steerValue is left untouched.
				steerInput = Mathf.Clamp(GetSteerAxisInput() + externalSteer, -1.0f, 1.0f);
				steerInput = Mathf.Clamp(steerInput, -1.0f, 1.0f);
			}

			// THROTTLE AND BRAKE:
			//
			float speed = misc[VehicleSpeed] / 1000.0f;

			// One combined axis: positive values mean throttle, negative values mean brake.
			float throttleAndBrake = GetThrottleAndBrakeInput();

			switch (throttleAndBrakeMode)
			{
				case ThrottleAndBrakeMode.ThrottleAndBrake:
					{
						// Only the positive part of the axis becomes throttle and only the
						// negative part becomes brake; e.g. axis -0.6 with no external input gives
						// throttle 0 and brake 0.6.
						throttleInput = Mathf.Clamp(Mathf.Clamp01(throttleAndBrake) + externalThrottle * (reverse ? -1 : 1), -1.0f, 1.0f);
						brakeInput = Mathf.Clamp01((-throttleAndBrake) + externalBrake);
						// Rolling backward faster than 0.5 while the gear slot is not negative
						// turns throttle into brake.
						if (brakeOnThrottleBackwards && throttleInput > 0.1f && speed < -0.5f && misc[VehicleGear] >= 0)
						{
							brakeInput = Mathf.Max(throttleInput, brakeInput);
							throttleInput = 0.0f;
						}
					}
					break;

				case ThrottleAndBrakeMode.AutoForwardAndReverse:
					{
						throttleInput = Mathf.Clamp(Mathf.Clamp01(throttleAndBrake) + externalThrottle * (reverse ? -1 : 1), -1.0f, 1.0f);
						brakeInput = Mathf.Clamp01((-throttleAndBrake) + externalBrake);
						// Same swap as in the other mode, but for any positive throttle and
						// without the gear check.
						if (brakeOnThrottleBackwards && throttleInput > 0.0f && speed < -0.5f)
						{
							brakeInput = Mathf.Max(throttleInput, brakeInput);
							throttleInput = 0.0f;
						}
						else if (misc[VehicleAutomaticGears] != 0)
						{
							// Nearly stopped or rolling backward with brake pressed selects
							// reverse and moves the brake amount onto throttle; e.g. axis -0.8 at
							// speed 0.2 gives reverse with throttle 0.8 and brake 0. Pressing
							// brake while already reversing therefore keeps accelerating backward.
							if (!m_handbrakeLock && speed < 0.5f && brakeInput > 0.0f)
							{
								inputs[InputManualGear] = -1;
								inputs[InputAutomaticGear] = AutoGearReverse;
								throttleInput = Mathf.Max(throttleInput, brakeInput);
								brakeInput = 0.0f;
							}
							else if (!m_handbrakeLock && speed < 0.5f && throttleInput > 0.0f)
							{
								inputs[InputManualGear] = 1;
								inputs[InputAutomaticGear] = AutoGearDrive;
							}
						}
					}
					break;
			}

			// Clutch is the larger of the module value and externalClutch.
			clutchInput = Mathf.Clamp01(Mathf.Max(GetCluchInput(), externalClutch));
			// The lock toggles only if the modifier is held in the fixed step that consumes the
			// press; without it the press is simply discarded.
			if (shiftMod && m_handbrakeButtonDown)
			{
				m_handbrakeLock = !m_handbrakeLock;
			}
			m_handbrakeButtonDown = false;

			// Full brake and handbrake override everything computed above, and the driveline slot
			// is forced to default.
			if (m_handbrakeLock)
			{
				brakeInput = 1.0f;
				handbrakeInput = 1.0f;
				drivingAids[AidsDriveline] = DrivelineDefault;
			}
			else
			{
				handbrakeInput = Mathf.Clamp01(Mathf.Max(GetHandBrakeInput(), externalHandbrake));
				// A handbrake above 0.1 also presses the clutch by the same amount, e.g. handbrake
				// 0.7 gives clutch 0.7 whatever the clutch input was.
				if (applyClutchOnHandbrake && handbrakeInput > 0.1f)
				{
					clutchInput = handbrakeInput;
				}
				if (unlockDrivelineOnHandbrake && handbrakeInput > 0.1f)
				{
					drivingAids[AidsDriveline] = DrivelineUnlocked;
				}
				else
				{
					drivingAids[AidsDriveline] = DrivelineDefault;
				}
			}

			// SEND VEHICLE INPUTS TO MANAGER
			//
			
			if (!overrideExternalInputs)
			{
				// Values are stored as integers times 10000 and truncated toward zero, e.g. steer
				// -0.42 becomes -4200.
				inputs[InputSteer] = (int)(steerInput * 1e4f);
				inputs[InputThrottle] = (int)(throttleInput * 1e4f);
				inputs[InputBrake] = (int)(brakeInput * 1e4f);
				inputs[InputHandbrake] = (int)(handbrakeInput * 1e4f);
				inputs[InputClutch] = (int)(clutchInput * 1e4f);
				inputs[InputIgnitionKey] = (int)externalIgnition - 1;
			}
			else
			{
				// With the override on, the shaped player values are computed but not written.
				SetPredefineInputs();
			}
			

			// RESET VEHICLE:
			//
			if (m_doResetVehicle)
			{
				var vehicleAngles = transform.localEulerAngles;
				var rb = GetComponent<Rigidbody>();
				rb.MoveRotation(Quaternion.Euler(0, vehicleAngles.y, 0));
				rb.MovePosition(rb.position + Vector3.up * 1.6f);
				rb.velocity = Vector3.zero;
				rb.angularVelocity = Vector3.zero;
				m_doResetVehicle = false;
			}
		}

		void UpdateVehicleInput()
		{
			int[] inputs = vehicle.data.Get(ChannelInput);

			// OR keeps the edge until FixedUpdateVehicleInput consumes and clears it.
			m_handbrakeButtonDown |= GetHandBrakeButtonDown();

			// Neutral is checked before reverse, so with both keys pressed in the same frame
			// reverse wins.
			if (GetNeutralGearGearKeyDown())
			{
				inputs[InputManualGear] = 0;
				inputs[InputAutomaticGear] = AutoGearNeutral;
			}

			if (GetReverseGearKeyDown())
			{
				inputs[InputManualGear] = -1;
				inputs[InputAutomaticGear] = AutoGearReverse;
			}

			// DEBUG KEYBOARD TOGGLES:
			//
			if (GetKeyDonDown(KeyCode.KeypadMultiply))
			{
				// Keypad multiply and divide step the command slot up and down without any bound.
				inputs[InputCommand]++;
			}
			if (GetKeyDonDown(KeyCode.KeypadDivide))
			{
				inputs[InputCommand]--;
			}
		}

		/// <summary>
		/// Zeroes the cached axes and writes them, or full brake (10000) when isBreaking; gear and
		/// ignition slots are untouched. While input is enabled the next fixed step rewrites these
		/// slots, so the reset only persists while input is disabled.
		/// </summary>
		public void ResetInput(bool isBreaking = false)
        {
			throttleInput = 0f;
			brakeInput = isBreaking ? 1 : 0;
			handbrakeInput = 0f;
			steerInput = 0f;
			clutchInput = 0f;

			int[] inputs = vehicle.data.Get(ChannelInput);
			
			inputs[InputSteer] = (int)(steerInput * 1e4f);
			inputs[InputThrottle] = (int)(throttleInput * 1e4f);
			inputs[InputBrake] = (int)(brakeInput * 1e4f);
			inputs[InputHandbrake] = (int)(handbrakeInput * 1e4f);
			inputs[InputClutch] = (int)(clutchInput * 1e4f);
		}


		public void EnableInput()
		{
			m_inputEnabled = true;
		}

		public void DisableInput()
		{
			m_inputEnabled = false;
		}

		/// <summary>
		/// Sets the vehicle and the starting ignition: with isAutoIgnite the ignition slot later
		/// reads 0 (Drive), otherwise -1 (Off).
		/// </summary>
		public void InitVehicle(VehiclePhysics.VPVehicleController vehicleBase)
		{
			vehicle = vehicleBase;
			SetupIgnitionState();
		}

		/// <summary>
		/// Drag race mode is detected only by whether a DragRaceGameManager can be found through
		/// the manager registry.
		/// </summary>
		public bool IsDragRaceMode()
        {
            return FenteRel.CSD.Manager.GetManager<DragRaceGameManager>() != null;
        }

		/// <summary>
		/// Only acts with auto shift off. The normal range is -1 to 5 and drag race mode allows 1
		/// to 5, so e.g. gear 5 up stays 5 and still raises the event.
		/// </summary>
		public void IncreasetGear()
		{
			if (!IsAutoShiftGear)
			{
				int[] inputs = vehicle.data.Get(ChannelInput);
				if (!IsDragRaceMode())
					inputs[InputManualGear] = Mathf.Clamp(inputs[InputManualGear] + 1, -1, 5);
				else
					inputs[InputManualGear] = Mathf.Clamp(inputs[InputManualGear] + 1, 1, 5);

				RaiseOnChangeGear(true);
			}
		}

		/// <summary>
		/// Mirrors IncreasetGear; in drag race mode gear 1 down stays 1, otherwise gear -1 down
		/// stays -1.
		/// </summary>
		public void DecreaseGear()
		{
			if (!IsAutoShiftGear)
			{
				int[] inputs = vehicle.data.Get(ChannelInput);
				
				if(!IsDragRaceMode())
					inputs[InputManualGear] = Mathf.Clamp(inputs[InputManualGear] - 1, -1, 5);
				else
					inputs[InputManualGear] = Mathf.Clamp(inputs[InputManualGear] - 1, 1, 5);

				RaiseOnChangeGear(false);
			}
		}

		/// <summary>
		/// Asking for gear 1 while the selector is in neutral or reverse also selects drive. The
		/// clamp to 0..5 means reverse can't be picked here: -1 becomes 0.
		/// </summary>
		public void SetManualGearNumber(int gearNo)
        {
			if (!IsAutoShiftGear)
			{
				int[] inputs = vehicle.data.Get(ChannelInput);
				if (gearNo == 1)
				{
					if (inputs[InputAutomaticGear] == AutoGearNeutral ||
					inputs[InputAutomaticGear] == AutoGearReverse)
						inputs[InputAutomaticGear] = AutoGearDrive;
				}

				inputs[InputManualGear] = Mathf.Clamp(gearNo, 0, 5);
			}
		}

		/// <summary>
		/// Same writes as SetManualGearNumber, but applied only while auto shift is on.
		/// </summary>
		public void SetAutoGearNumber(int gearNo)
		{
			if (IsAutoShiftGear)
			{
				int[] inputs = vehicle.data.Get(ChannelInput);
				if (gearNo == 1)
				{
					if (inputs[InputAutomaticGear] == AutoGearNeutral ||
					inputs[InputAutomaticGear] == AutoGearReverse)
						inputs[InputAutomaticGear] = AutoGearDrive;
				}

				inputs[InputManualGear] = Mathf.Clamp(gearNo, 0, 5);
			}
		}

		/// <summary>
		/// Needs a VPEngineAudioFmod under the vehicle; its StartEngine is called at once, before
		/// the ignition coroutine finishes.
		/// </summary>
		public void StartEngine()
		{
			vehicle.GetComponentInChildren<VPEngineAudioFmod>().StartEngine();
			StartCoroutine(ToggelEngine(true));
		}

		public void StopEngine()
		{
			StartCoroutine(ToggelEngine(false));
		}

		/// <summary>
		/// Holds the ignition key over several frames through externalIgnition, which FixedUpdate
		/// copies to the bus, and assigns IsEngineStarted at the end.
		/// </summary>
		IEnumerator ToggelEngine(bool toStartEngine)
		{
			int count = 0;
			bool ignitionKeyReleased = false;
			externalIgnition = IgnitionKey.Drive;

			// Waiting one frame gives a fixed step the chance to publish Drive before the loop
			// reads the slot.
			yield return 0;

			// (Consider the key 'released' when going above a threshold while the key is in the neutral
			// position) = HOLD IGNITION KEY UNTIL THE ENGINE STARTS
			while (true)
			{
				int ignitionKeyState = vehicle.data.Get(ChannelInput, InputIgnitionKey);
				// Starting holds Ignite and never marks the key released, so the loop runs until
				// the counter passes 50, i.e. 51 passes. Stopping waits until the slot reads 0
				// (Drive), then writes Off and ends.
				if (toStartEngine)
					externalIgnition = IgnitionKey.Ignite;
				else if (ignitionKeyState == 0)
				{
					externalIgnition = IgnitionKey.Off;
					ignitionKeyReleased = true;
				}
				count++;
				if (ignitionKeyReleased || count > 50 /* < safety cutoff */)
					break;
				yield return 0;
			}

			// If the slot holds 1, the value written while Ignite is held, externalIgnition drops
			// back to Drive.
			int keyState = vehicle.data.Get(ChannelInput, InputIgnitionKey);
			if (keyState == (int)IgnitionKey.Drive)
				externalIgnition = IgnitionKey.Drive;

			Debug.Log("Engine Toggel Successfully");

			IsEngineStarted = toStartEngine;
		}


		/// <summary>
		/// These wrappers forward to the module chosen in SetupInputModule; their callers in Update
		/// and FixedUpdate check m_currentInput first.
		/// </summary>
		bool GetKeyDonDown(KeyCode keyCode)
		{
			return m_currentInput.GetKeyDown(keyCode);
		}

		bool GetKey(KeyCode keyCode)
		{
			return m_currentInput.GetKey(keyCode);
		}

		bool GetNeutralGearGearKeyDown()
		{
			return m_currentInput.GetNeutralGearGearKeyDown();
		}

		bool GetReverseGearKeyDown()
		{
			return m_currentInput.GetReverseGearKeyDown();
		}

		float GetSteerAxisInput()
		{
			return m_currentInput.GetSteerAxisInput();
		}

		float GetSteerAxisRawInput()
		{
			
			return m_currentInput.GetSteerAxisRawInput();
		}

		public float GetThrottleAndBrakeInput()
		{
			return m_currentInput.GetThrottleAndBrakeInput();
		}

		float GetHandBrakeInput()
		{
			return m_currentInput.GetHandBrakeInput();
		}

		bool GetHandBrakeButtonDown()
		{
			return m_currentInput.GetHandBrakeButtonDown();
		}

		float GetCluchInput()
		{
			return m_currentInput.GetCluchInput();
		}

		/// <summary>
		/// Auto gear pairs with AutoForwardAndReverse and manual gear with ThrottleAndBrake.
		/// Assigning IsAutoShiftGear also resets the gear slots to neutral before the module
		/// rebuilds its UI.
		/// </summary>
		public void InitializeControl(int mode, SteerControlType steerControlType, ThrottleControlType throttleControlType, GearControlType gearType)
		{
			IsAutoShiftGear = (gearType == GearControlType.Auto);
			if (IsAutoShiftGear)
				throttleAndBrakeMode = ThrottleAndBrakeMode.AutoForwardAndReverse;
			else
				throttleAndBrakeMode = ThrottleAndBrakeMode.ThrottleAndBrake;

			m_currentInput.InitializeControl(mode, steerControlType, throttleControlType, gearType);
		}
	}

	/// <summary>
	/// currentSteeringType and currentThrottleType, which choose how input is read, are set by
	/// InitializeControl.
	/// </summary>
	public class MobileInput : VehicleInput
	{
		VehicleInputManager m_VehicleInputManager;
		public VehicleInputManager VehicleInputManager
		{
			// Looked up through the manager registry on first use and cached; while the lookup
			// finds nothing, it repeats on every access.
			get
			{
				if (m_VehicleInputManager == null)
					m_VehicleInputManager = CSD.Manager.GetManager<VehicleInputManager>();
				return m_VehicleInputManager;
			}
		}

		[Tooltip("Mobile UI Components")]
		[FoldoutGroup("UI Components")]
		public ControlButtonView[] throttleButton;
		[Tooltip("Mobile UI Components")]
		[FoldoutGroup("UI Components")]
		public ControlButtonView[] brakeButton;
		[Tooltip("Mobile UI Components")]
		[FoldoutGroup("UI Components")]
		public ControlButtonView[] handBrakeButton;
		[Tooltip("Mobile UI Components")]
		[FoldoutGroup("UI Components")]
		public ControlButtonView[] clutchButtons;
		[Tooltip("Mobile UI Components")]
		[FoldoutGroup("UI Components")]
		public ControlButtonView[] leftButton;
		[Tooltip("Mobile UI Components")]
		[FoldoutGroup("UI Components")]
		public ControlButtonView[] rightButton;

		[Tooltip("Mobile UI Components")]
		[FoldoutGroup("UI Components")]
		public SwipeSteerControl steerWheel;
		[Tooltip("Mobile UI Components")]
		[FoldoutGroup("UI Components")]
		public SwipeSteerControl swipeSteerWheel;
		[FoldoutGroup("UI Components")]
		[Tooltip("Mobile UI Components")]
		public GameObject engineStartButton;
		[Tooltip("Mobile UI Components")]
		[FoldoutGroup("UI Components")]
		public DOTweenExtension.UITweenGroupOdin runningCarComponents;
		[Tooltip("Mobile UI Components")]
		[FoldoutGroup("UI Components")]
		public DOTweenExtension.UITweenGroupOdin stopCarComponents;
		[Tooltip("Mobile UI Components")]
		[FoldoutGroup("UI Components")]
		public DOTweenExtension.UITweenOdin gearBoxTween;

		[FoldoutGroup("Control Options")]
		[Tooltip("Mobile UI Controls")]
		public Dictionary<SteerControlType, DOTweenExtension.UITweenOdin> steerinControls;
		[Tooltip("Mobile UI Controls")]
		[FoldoutGroup("Control Options")]
		public Dictionary<ThrottleControlType, DOTweenExtension.UITweenOdin> throttleControls;
		
		
		
		
		/// <summary>
		/// Keyboard keys are read through Input.GetKeyDown even on mobile.
		/// </summary>
		public KeyCode neutralGear = KeyCode.N;
		public KeyCode reverseGear = KeyCode.R;
		[FoldoutGroup("Control Options")]
		[Tooltip("Mobile UI Controls")]
		public AnimationCurve tiltValueCurve = AnimationCurve.Linear(0, 0, 1, 1);
		[FoldoutGroup("Control Options")]
		public bool wantStartEngine=true;
        public override bool GetKey(KeyCode keyCode)
		{
			return Input.GetKey(keyCode);
		}

		public override bool GetKeyDown(KeyCode keyCode)
		{
			return Input.GetKeyDown(keyCode);
		}

		/// <summary>
		/// Tilt maps accelerometer x from -1..1 to 0..1, shapes it with tiltValueCurve and maps it
		/// back; with the default linear curve, x 0.3 gives 0.65 and then 0.3. InverseLerp clamps
		/// values outside -1..1.
		/// </summary>
		public override float GetSteerAxisInput()
		{
			// Button and Touch both give right minus left, e.g. left 1 and right 0 gives -1; Wheel
			// and Swipe return 0 when their control isn't assigned.
			if(currentSteeringType == SteerControlType.Button ||	currentSteeringType == SteerControlType.Touch)
			{
				return -GetInput(leftButton) + GetInput(rightButton);

			}
			else if (currentSteeringType == SteerControlType.Wheel && steerWheel)
				return steerWheel.input;
			else if (currentSteeringType == SteerControlType.Swipe && swipeSteerWheel)
				return swipeSteerWheel.input;
			else if (currentSteeringType == SteerControlType.Tilt && swipeSteerWheel)
				return Mathf.Lerp(-1.0f, 1.0f, tiltValueCurve.Evaluate(Mathf.InverseLerp(-1.0f, 1.0f, Input.acceleration.x)));
			return 0;
		}

		/// <summary>
		/// Same mapping as GetSteerAxisInput; the manager uses this one for progressive steering,
		/// where it applies its own smoothing.
		/// </summary>
		public override float GetSteerAxisRawInput()
		{
			if (currentSteeringType == SteerControlType.Button || currentSteeringType == SteerControlType.Touch)
			{
				return -GetInput(leftButton) + GetInput(rightButton);

			}
			else if (currentSteeringType == SteerControlType.Wheel && steerWheel)
				return steerWheel.input;
			else if (currentSteeringType == SteerControlType.Swipe && swipeSteerWheel)
                return swipeSteerWheel.input;
			else if (currentSteeringType == SteerControlType.Tilt && steerWheel)
				return Mathf.Lerp(-1.0f, 1.0f, tiltValueCurve.Evaluate(Mathf.InverseLerp(-1.0f, 1.0f, Input.acceleration.x)));
			return 0;
		}

		public override float GetHandBrakeInput()
		{
			return GetInput(handBrakeButton);
		}

		/// <summary>
		/// True when any handbrake button reports isPointerDown.
		/// </summary>
		public override bool GetHandBrakeButtonDown()
		{
			return GetPointerDown(handBrakeButton);
		}

		/// <summary>
		/// Button and Touch give throttle minus brake, so pressing both gives 0. Other throttle
		/// types drive by themselves: full throttle unless a clutch button is down (0) or brake is
		/// pressed (negative brake).
		/// </summary>
		public override float GetThrottleAndBrakeInput()
		{
			if (currentThrottleType == ThrottleControlType.Button 
				|| currentThrottleType == ThrottleControlType.Touch)
			{
				return -GetInput(brakeButton) + GetInput(throttleButton);
			}
			else
			{
				if (GetPointerDown(clutchButtons))
					return 0;
				else
				{
					if (GetInput(brakeButton) > 0)
						return -GetInput(brakeButton);
					else
						return 1.0f;
				}
			}
		}


		public override float GetCluchInput()
		{
			return GetInput(clutchButtons);
		}

		public override bool GetNeutralGearGearKeyDown()
		{
			return GetKeyDown(neutralGear);
		}

		public override bool GetReverseGearKeyDown()
		{
			return GetKeyDown(reverseGear);
		}

        /// <summary>
        /// Hides every steering and throttle control and the gearbox, then fills the running-car
        /// group with the chosen steering and throttle tweens, plus the gearbox only in manual mode
        /// (2 or 3 entries). Both dictionaries must hold the requested keys, since indexing a
        /// missing key throws.
        /// </summary>
        public override void InitializeControl(int mode, SteerControlType steerControlType, ThrottleControlType throttleControlType, GearControlType gearType)
        {
			isAutoGear = (gearType == GearControlType.Auto);
			
			foreach (var v in steerinControls)
				v.Value.SetStateOut();

			foreach (var v in throttleControls)
				v.Value.SetStateOut();

			gearBoxTween.SetStateOut();

			int count = isAutoGear ? 2 : 3;
			var tweenGroup = new DOTweenExtension.UITweenerGroupOdin[count];
			tweenGroup[0] = new DOTweenExtension.UITweenerGroupOdin();
			tweenGroup[0].uiTween = steerinControls[steerControlType];
            tweenGroup[1] = new DOTweenExtension.UITweenerGroupOdin();
			tweenGroup[1].uiTween = throttleControls[throttleControlType];

			if (!isAutoGear)
			{
				tweenGroup[2] = new DOTweenExtension.UITweenerGroupOdin();
				tweenGroup[2].uiTween = gearBoxTween;
			}

			runningCarComponents.group.uiTweenerGroup =tweenGroup;

			currentSteeringType = steerControlType;
			currentThrottleType = throttleControlType;
		}

		/// <summary>
		/// Shows the start-engine UI while the engine is off and wantStartEngine is set, otherwise
		/// the driving controls; Hide makes the same choice.
		/// </summary>
		public void Show()
		{
            if (!VehicleInputManager.IsEngineStarted && wantStartEngine)
            {
				stopCarComponents.PlayTweenGroupIn();
            }
            else
            {
				runningCarComponents.PlayTweenGroupIn();
			}
        }

		public void Hide()
		{
			if (!VehicleInputManager.IsEngineStarted && wantStartEngine)
			{
				stopCarComponents.PlayTweenGroupOut();
			}
			else
			{
				runningCarComponents.PlayTweenGroupOut();
			}
		}

		/// <summary>
		/// Sums input over all buttons; a null array gives 0, and several pressed buttons can add
		/// up to more than 1, which the manager later clamps.
		/// </summary>
		float GetInput(ControlButtonView[] button)
		{
			if (button == null)
				return 0;

			float v = 0;
            for (int i=0; i < button.Length; i++)
            {
				v += button[i].input;
            }
			return v;
		}

		/// <summary>
		/// True as soon as any button has its pointer down; a null array gives false.
		/// </summary>
		bool GetPointerDown(ControlButtonView[] button)
		{
			if (button == null)
				return false;

			bool isValid = false;

			for (int i = 0; i < button.Length; i++)
			{
				if (button[i].isPointerDown)
				{
					isValid = true;
					break;
				}
			}

			return isValid;
		}

		/// <summary>
		/// The UI groups switch at once, without waiting for the ignition coroutine.
		/// </summary>
		public void OnStartEngine()
        {
			VehicleInputManager.StartEngine();
			runningCarComponents.PlayTweenGroupIn();
			stopCarComponents.PlayTweenGroupOut();
		}
		
		public void OnStopEngine()
        {
			VehicleInputManager.StopEngine();
			runningCarComponents.PlayTweenGroupOut();
			stopCarComponents.PlayTweenGroupIn();
		}

        /// <summary>
        /// Gear buttons do nothing while the manager's input is disabled.
        /// </summary>
        public void OnGearUpButton()
        {
            if (VehicleInputManager.IsInputEnabled)
				VehicleInputManager.IncreasetGear();
		}

		public void OnGearDownButton()
        {
            if (VehicleInputManager.IsInputEnabled)
				VehicleInputManager.DecreaseGear();
		}

	}

}
