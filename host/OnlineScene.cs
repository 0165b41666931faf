// What the online scenes (DragRace, ClimbingChallenge, FreeRoam) share, as their scene files would hold it: the ground,
// marks on the track, the player's input, the race HUD under ChallengeModeUI and the camera rigs.
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using com.FenteRel.DOTweenExtension;
using FenteRel.CSD;
using FenteRel.CSD.UI;
using FenteRel.CSD.Utility;
using FenteRel.ProCamera;
using FenteRel.ScriptableFramework.Variables;
using FenteRel.VPExtensions;
using UnityEngine;
using static Host.Build;

namespace Host
{
    public static class OnlineScene
    {
        // The car being driven, shared by the game manager, the HUD and the speedometer (a data asset).
        public static GameObjectVariableRuntime GameplayCar
        {
            get { return Resources.Load<GameObjectVariableRuntime>("Variables/Gameplay Car"); }
        }

        // A flat ground whose top is at y = 0, from z = -50 on for the given length.
        public static void Ground(Transform root, float length)
        {
            Box(root, "Ground", new Vector3(0, -0.5f, length / 2 - 50), new Vector3(400, 1, length));
        }

        // A collider of box shape (the stand-in's colliders are boxes around their mesh's bounds).
        public static MeshCollider Box(Transform parent, string name, Vector3 center, Vector3 size)
        {
            var box = Make<MeshCollider>(parent, name);
            box.sharedMesh = new Mesh { name = name, bounds = new Bounds(Vector3.zero, size) };
            box.transform.position = center;
            return box;
        }

        public static Transform Point(Transform parent, string name, Vector3 position)
        {
            var t = Make<Transform>(parent, name);
            t.position = position;
            return t;
        }

        // A trigger box across the track (the finish line), with a tag for the scripts that look for it.
        public static MeshCollider Line(Transform parent, string name, float z, string tag = "Untagged")
        {
            var line = Box(parent, name, new Vector3(0, 1, z), new Vector3(40, 4, 1));
            line.isTrigger = true;
            line.gameObject.tag = tag;
            return line;
        }

        // A scene PhotonView with the fixed view ID the scene file gives it (PUNController's own view is 1).
        public static PhotonView SceneView(Component owner, int viewID)
        {
            var view = owner.With<PhotonView>();
            view.viewID = viewID;
            return view;
        }

        // VehicleInputManager with its mobile and PC modules; the pedals, steering buttons and wheel, gear buttons and the
        // controls of the mobile one.
        public static VehicleInputManager Input(Transform root)
        {
            var input = Make<VehicleInputManager>(root, "Vehicle Input");
            input.isAutoIgnite = true;
            var mobile = input.mobileInput = input.With<MobileInput>();
            input.pcInput = input.With<PCInput>();
            mobile.wantStartEngine = false;
            mobile.throttleButton = new[] { Make<ControlButtonView>(input.transform, "Throttle") };
            mobile.brakeButton = new[] { Make<ControlButtonView>(input.transform, "Brake") };
            mobile.leftButton = new[] { Make<ControlButtonView>(input.transform, "Steer Left") };
            mobile.rightButton = new[] { Make<ControlButtonView>(input.transform, "Steer Right") };
            mobile.handBrakeButton = new[] { Make<ControlButtonView>(input.transform, "Handbrake") };
            var wheel = Make<SwipeSteerControl>(input.transform, "Steering Wheel");
            wheel.steeringImage = Make<UnityEngine.UI.Image>(wheel.transform, "Wheel Image");
            mobile.swipeSteerWheel = mobile.steerWheel = wheel;
            Make<UnityEngine.UI.Button>(input.transform, "GearUp").onClick.AddListener(mobile.OnGearUpButton);
            Make<UnityEngine.UI.Button>(input.transform, "GearDown").onClick.AddListener(mobile.OnGearDownButton);
            Garage.MobileControls(mobile, input);
            return input;
        }

        // The name tags over the other players' cars, under the manager's first child.
        public static OnlinePlayerNamesManager Names(Transform root, Camera camera)
        {
            var names = Make<OnlinePlayerNamesManager>(root, "Online Player Names");
            Make<Transform>(names.transform, "Name Tags");
            var tag = Make<TMPro.TextMeshProUGUI>(names.transform, "Name Tag", active: false);
            tag.With<PlayerTargetFollow>();
            names.playerNameObject = tag.gameObject;
            names.mainCamera = camera;
            return names;
        }

        public static UITweenOdin Tween(Transform parent, string name)
        {
            return Make<UITweenOdin>(parent, name);
        }

        static UITweenerOdin Fade(float to)
        {
            return new UITweenerOdin { tweenType = UITweenTypeOdin.Fade, fadeTweener = new UIFadeTweenerOdin { toValue = to, settings = new UITweenerSettingsOdin { duration = 0.3f } } };
        }

        // Every tween field of a script that the scene file fills with an animated child of its own.
        public static void Tweens(Component owner)
        {
            foreach (var f in owner.GetType().GetFields().Where(f => f.FieldType == typeof(UITweenOdin) && f.Name != "uiTween"))
                if (f.GetValue(owner) == null) f.SetValue(owner, Tween(owner.transform, f.Name));
        }

        // The race HUD: ChallengeModeUI with the views every online scene shows.
        public static ChallengeModeUI Hud(Transform root)
        {
            var ui = Make<ChallengeModeUI>(root, "UI");
            ui.gameplayCar = GameplayCar;
            var inGame = View<InGameView>(ui);
            inGame.speedoMeter = Speedometer(inGame.transform);
            Tweens(View<VehicleInputView>(ui));
            View<GamePlayCounterView>(ui);
            var play = View<ChallengeModeGamePlayView>(ui);
            play.speedoMeter = Speedometer(play.transform);
            // The HUD's own panel fades in and out on game time.
            var panel = play.With<UITweenOdin>();
            panel.inTween = new UITweenDataOdin { uiTweeners = new[] { Fade(1) } };
            panel.outTween = new UITweenDataOdin { uiTweeners = new[] { Fade(0) } };
            Tweens(play);
            View<PauseView>(ui);
            View<ChattingView>(ui);
            Garage.Controls(ui);
            return ui;
        }

        public static T View<T>(UIManager ui) where T : View
        {
            return Make<T>(ui.transform, typeof(T).Name, active: false);
        }

        static SpeedoMeterSuqare Speedometer(Transform parent)
        {
            var speedo = Make<SpeedoMeterSuqare>(parent, "Speedometer");
            speedo.gameplayCar = GameplayCar;
            speedo.scallerList = new Dictionary<RPMPresets, List<RPMMeterContainer>>();
            return speedo;
        }

        // The main camera with the pro camera (modes come from the target car's CameraTargetSetup) and Cinemachine's brain;
        // the scenes add the virtual cameras.
        public static ProCameraController Camera(Transform root)
        {
            var cam = Make<Camera>(root, "Main Camera");
            cam.gameObject.tag = "MainCamera";
            cam.With<CinemachineBrain>();
            return cam.With<ProCameraController>();
        }

        public static CinemachineVirtualCamera VirtualCamera(Transform parent, string name, bool active = true)
        {
            return Make<CinemachineVirtualCamera>(parent, name, active);
        }

        // A virtual camera on a dolly track beside the track, as the race camera set's side dolly mode drives it.
        public static CinemachineVirtualCamera DollyCamera(Transform parent, string name, bool active = true)
        {
            var cam = VirtualCamera(parent, name, active);
            var path = Make<CinemachinePathBase>(cam.transform, "Dolly Track");
            path.m_Waypoints = new[] { new Vector3(-8, 2, -20), new Vector3(-8, 2, 1000) };
            cam.With<CinemachineTrackedDolly>().m_Path = path;
            cam.With<CinemachineBasicMultiChannelPerlin>();
            return cam;
        }
    }
}
