// The test drive scene: an 800 m strip on flat ground with the intro, start, quarter, half and finish triggers, the
// intro and chase cameras, the managers TestDriveModeGameManager looks for (VehicleInputManager with its mobile pedals,
// TestDriveAudioManager, TestDriveModeUI and its views), the countdown timeline and the drag race shift tutorial, whose
// object removes itself unless the player asked for the tutorial. The car comes from its prefab (the selected car).
using System;
using System.Collections.Generic;
using Cinemachine;
using com.FenteRel.DOTweenExtension;
using FenteRel.CSD;
using FenteRel.CSD.UI;
using FenteRel.ProCamera;
using FenteRel.ScriptableFramework.Sound;
using FenteRel.Utility;
using FenteRel.VPExtensions;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using VehiclePhysics;
using static Host.Build;
using static Host.OnlineScene;

namespace Host
{
    public static class TestDrive
    {
        public static void Build()
        {
            var root = Make<Transform>(null, "TestDrive");
            Box(root, "Strip", new Vector3(0, -0.5f, 400), new Vector3(60, 1, 1000));
            Make<FenteRel.VPExtensions.VPGroundMaterialManagerCustom>(root, "Ground Materials");

            var game = Make<TestDriveModeGameManager>(root, "Test Drive Game Manager");
            game.spawnTargets = new[] { Point(root, "Spawn Point", new Vector3(0, 0.3f, -40)) };
            game.dummyCarTarget = Point(root, "Dummy Car Target", new Vector3(20, 0.3f, -40));
            game.gameplayCar = GameplayCar;
            game.testDriveCameraSet = Resources.Load<CameraSet>("Cameras/Test Drive Camera Set");
            game.testDriveReplayAsset = Resources.Load<VPReplayAsset>("TestDrive/Intro Replay");
            game.proCamBlackboard = Resources.Load<Blackboard>("Cameras/Pro Cam Blackboard");
            game.testDriveTimer = Make<Timer>(root, "Test Drive Timer");
            game.counterTimeLine = Make<PlayableDirector>(root, "Counter Timeline");
            game.counterTimeLine.duration = 3.75;
            game.counterTimeLine.stopped += d => game.OnGamePlayCounterFinish();   // the timeline's end signal

            game.proCameraController = Camera(root);
            game.proCameraController.enabled = false;                               // turned on when the run starts
            game.cinemachineBrain = game.proCameraController.GetComponent<CinemachineBrain>();
            game.staticCamera = Cam(root, "Static Camera", new Vector3(8, 2, -20), true);
            game.startCutSceneCamera = new CinemachineVirtualCamera[4];
            for (int i = 0; i < 4; i++) game.startCutSceneCamera[i] = Cam(root, "Start Cut Scene Camera " + i, new Vector3(i % 2 == 0 ? 5 : -5, 1.5f, -12 + 4 * i), false);
            game.mainDollyCamera = Cam(root, "Main Dolly Camera", Vector3.zero, false);
            var dolly = game.mainDollyCamera.With<CinemachineTrackedDolly>();
            dolly.m_Path = Make<CinemachinePathBase>(root, "Side Track");
            dolly.m_Path.m_Waypoints = new[] { new Vector3(9, 2, -50), new Vector3(9, 2, 850) };
            dolly.m_AutoDolly = new CinemachineTrackedDolly.AutoDolly { m_Enabled = true };
            game.mainDollyCamera.With<CinemachineBasicMultiChannelPerlin>();
            game.finishCamera = Cam(root, "Finish Camera", new Vector3(10, 3, 830), false);

            Trigger(root, "Intro Camera Trigger", -30, game.OnCarTrigger);
            Trigger(root, "Start Line", -6, game.OnCarTriggerAtStartLine);
            Trigger(root, "Quarter Line", 200, game.OnCarTriggerAtQuarterLine);
            Trigger(root, "Half Line", 400, game.OnCarTriggerAtHalfLine);
            Trigger(root, "Finish Line", 800, game.OnCarTriggerAtFinishLine);

            var mobile = Input(root, true);
            // The run is driven by the game's external inputs (the countdown's throttle, the finish line's brake; the
            // tutorial hands the player's pedal on to them); the saved gear choice and the player's shifts still apply.
            mobile.GetComponent<VehicleInputManager>().overrideExternalInputs = true;

            var audio = Make<TestDriveAudioManager>(root, "Test Drive Audio");
            audio.raceMusic = Sound("Race Music");
            audio.ambientMusic = Sound("Ambient");
            audio.countdownSound = Sound("Countdown");
            audio.raceOverMusic = Sound("Race Over");
            audio.perfectShift = Sound("Perfect Shift");

            var ui = Make<TestDriveModeUI>(root, "Test Drive UI");
            var inGame = Hud(ui.transform, mobile, false, true);
            var stats = View<TestDriveModeStatsView>(ui);
            Make<Button>(stats.transform, "Back").onClick.AddListener(stats.OnBack);
            Garage.Controls(ui);
            var tutorialView = View<DragRaceTurotialView>(ui);
            tutorialView.step1Group = Group(tutorialView.transform, "Step 1 Throttle");
            tutorialView.step2Group = Group(tutorialView.transform, "Step 2 Shift");
            var tween = tutorialView.uiTween = tutorialView.With<UITweenOdin>();
            tween.playTweenGroup = true;
            tween.uiTweenGroup = tutorialView.step1Group;
            tween.inTween = new UITweenDataOdin { completeEvent = true, enableGroupEvent = true };

            var tutorial = Make<DragRaceTutorialManager>(null, "Drag Race Tutorial");
            tutorial.testDriveInGameView = inGame;
            tutorial.inGameView = Hud(tutorial.transform, mobile, true, false);
            tutorial.motionCurve = AnimationCurve.Linear(0, 0, 1, 1);
            tutorial.motionSpeed = 1;
            Activate();
            // The scene assigns no car of its own (the selected car is spawned), so that reference stays empty.
            UnityEngine.Object.Destroy(game.offlineCar);
            game.offlineCar = null;
        }

        // VehicleInputManager with its mobile module (its controls; pedals and steering filled in by the HUDs) and the PC
        // module. autoIgnite: the car arrives with its engine running; otherwise the driver starts it with the engine button.
        public static MobileInput Input(Transform root, bool autoIgnite)
        {
            var input = Make<VehicleInputManager>(root, "Vehicle Input");
            input.isAutoIgnite = autoIgnite;
            var mobile = input.mobileInput = input.With<MobileInput>();
            input.pcInput = input.With<PCInput>();
            mobile.wantStartEngine = !autoIgnite;
            Garage.MobileControls(mobile, input);
            mobile.throttleButton = new ControlButtonView[0];
            mobile.brakeButton = new ControlButtonView[0];
            mobile.handBrakeButton = new ControlButtonView[0];
            mobile.clutchButtons = new ControlButtonView[0];
            mobile.leftButton = new ControlButtonView[0];
            mobile.rightButton = new ControlButtonView[0];
            return mobile;
        }

        // The driving HUD: speedometer and the input view with the pedals, steering and gear buttons of the mobile input.
        public static InGameView Hud(Transform parent, MobileInput mobile, bool inputShown, bool steering)
        {
            var hud = Make<InGameView>(parent, "InGameView");
            var speedo = Make<SpeedoMeterSuqare>(hud.transform, "Speedometer");
            speedo.gameplayCar = GameplayCar;
            speedo.scallerList = new Dictionary<RPMPresets, List<RPMMeterContainer>>();
            hud.speedoMeter = speedo;
            var view = Make<VehicleInputView>(hud.transform, "VehicleInputView", inputShown);
            Tweens(view);
            mobile.throttleButton = Add(mobile.throttleButton, Make<ControlButtonView>(view.transform, "Throttle"));
            mobile.brakeButton = Add(mobile.brakeButton, Make<ControlButtonView>(view.transform, "Brake"));
            mobile.handBrakeButton = Add(mobile.handBrakeButton, Make<ControlButtonView>(view.transform, "Handbrake"));
            mobile.clutchButtons = Add(mobile.clutchButtons, Make<ControlButtonView>(view.transform, "Clutch"));
            Make<Button>(view.transform, "GearUp").onClick.AddListener(mobile.OnGearUpButton);
            Make<Button>(view.transform, "GearDown").onClick.AddListener(mobile.OnGearDownButton);
            Make<Button>(view.transform, "EngineStart").onClick.AddListener(mobile.OnStartEngine);
            Make<Button>(view.transform, "EngineStop").onClick.AddListener(mobile.OnStopEngine);
            if (steering)
            {
                var area = Make<Image>(view.transform, "SteerArea");
                var touch = area.With<TouchSteerControlDynamic>();
                var wheel = Make<SwipeSteerControl>(area.transform, "SteeringWheel");
                wheel.steeringImage = Make<Image>(wheel.transform, "Wheel Image");
                touch.parentRect = area.rectTransform;
                touch.target = wheel.steeringImage.rectTransform;
                touch.steering = wheel;
                mobile.swipeSteerWheel = mobile.steerWheel = wheel;
                mobile.leftButton = Add(mobile.leftButton, Make<ControlButtonView>(view.transform, "SteerLeft"));
                mobile.rightButton = Add(mobile.rightButton, Make<ControlButtonView>(view.transform, "SteerRight"));
            }
            return hud;
        }

        public static CinemachineVirtualCamera Cam(Transform root, string name, Vector3 position, bool active)
        {
            var cam = VirtualCamera(root, name, active);
            cam.transform.position = position;
            return cam;
        }

        // A trigger box across the strip at z whose enter event calls the game manager, as the scene's event does.
        public static void Trigger(Transform root, string name, float z, UnityEngine.Events.UnityAction<Collider> call)
        {
            var line = Box(root, name, new Vector3(0, 1, z), new Vector3(12, 4, 1));
            line.isTrigger = true;
            var handler = line.With<TriggerEventHandler>();
            handler.triggerEvent = new TriggerEvent();
            handler.triggerEvent.AddListener(call);
        }

        // A tween group with one animated child, as the scene's hint panels have.
        public static UITweenGroupOdin Group(Transform parent, string name)
        {
            var group = Make<UITweenGroupOdin>(parent, name);
            group.group = new UITweenGroupDataOdin { uiTweenerGroup = new[] { new UITweenerGroupOdin { uiTween = Tween(group.transform, name + " Panel") } } };
            return group;
        }

        static FmodSoundEvent Sound(string name)
        {
            return Resources.Load<FmodSoundEvent>("Sound/Test Drive/" + name);
        }

        static T[] Add<T>(T[] array, T item)
        {
            var list = new List<T>(array ?? new T[0]) { item };
            return list.ToArray();
        }
    }
}
