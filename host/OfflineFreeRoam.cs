// The free roam scene played offline (the "FreeRoam" scene loaded outside a Photon room; FreeRoam.Build hands over to
// this): 1200 m of dunes split into a 3 x 3 grid of portals, a splat map with a patch of ultra-soft sand behind the
// start, a herd of two camels, a treasure chest, two tents that follow the active portal, the tow truck, the chain, and
// the managers OfflineModeGameManager looks for (VehicleInputManager, GamePlayUI with the driving HUD and the reward
// chest view, AnimalManager, PortalsManager). The car comes from its prefab (the selected car).
using System.Collections.Generic;
using Cinemachine;
using FenteRel;
using FenteRel.CSD;
using FenteRel.CSD.Portals;
using FenteRel.CSD.UI;
using FenteRel.CSD.Utility;
using FenteRel.ProCamera;
using FenteRel.Rewards;
using FenteRel.ScriptableFramework.Sound;
using FenteRel.Utility;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;
using UnityEngine.UI;
using VehiclePhysics;
using static Host.Build;
using static Host.OnlineScene;

namespace Host
{
    public static class OfflineFreeRoam
    {
        /// <summary>
        /// The side of one portal in metres. The dunes are 3 x 400 = 1200 m across, and the portal
        /// centres sit at -400, 0 and 400 on each axis.
        /// </summary>
        const float PortalSize = 400f;

        /// <summary>
        /// Objects are created in dependency order. The manager comes first, because the truck,
        /// tents, buttons and chest view are handed to it. The reward chest comes before the tents,
        /// which point at it. Activate runs last, once every reference has been assigned.
        /// </summary>
        public static void Build()
        {
            var root = Make<Transform>(null, "FreeRoam");
            // The box is centred 0.5 m below zero and is 1 m tall, so its top face is at y = 0.
            // The spawn point at 0.3 m and every other ground-level position rely on this.
            Box(root, "Dunes", new Vector3(0, -0.5f, 0), new Vector3(3 * PortalSize, 1, 3 * PortalSize));
            Make<FenteRel.VPExtensions.VPGroundMaterialManagerCustom>(root, "Ground Materials");

            var game = Make<OfflineModeGameManager>(root, "Offline Mode Game Manager");
            game.spawnTargets = new[] { Point(root, "Spawn Point", new Vector3(0, 0.3f, 0)) };
            game.currentSplatTexture = Resources.Load<Texture2D>("FreeRoam/Dunes Splat");
            game.gameplayCar = GameplayCar;
            game.proCamBlackboard = Resources.Load<Blackboard>("Cameras/Pro Cam Blackboard");
            game.chainPrefab = Resources.Load<GameObject>("FreeRoam/Chain");
            game.skyDome = Make<TargetFollow>(root, "Sky Dome");
            game.cameraController = Camera(root);
            // With the brain off, Cinemachine virtual cameras, including the reward chest camera
            // made on the next line, do not drive this camera.
            game.cameraController.GetComponent<CinemachineBrain>().enabled = false;
            game.rewardChestCamera = VirtualCamera(root, "Reward Chest Camera", false);

            // The prefab is copied under the root and switched off at once, so the truck starts
            // hidden. The manager keeps only its TowCarController.
            var truck = (GameObject)Object.Instantiate(Resources.Load<GameObject>("FreeRoam/Tow Truck"), root);
            truck.name = "Tow Truck";
            truck.SetActive(false);
            game.towCarController = truck.GetComponent<TowCarController>();

            // An empty renderer that marks where the reward chest stands. The chest camera aims at
            // it, and every tent passes this same transform to its ChestPointHelper.
            var rewardChest = Make<MeshRenderer>(root, "Reward Chest");
            game.rewardChestCamera.LookAt = rewardChest.transform;
            game.tentGroup = Make<Transform>(root, "Tents");
            // Offsets are measured from the map centre: the north tent is 130 m along +z and the
            // west tent 160 m along -x.
            game.tents = new List<Transform>
            {
                Tent(game.tentGroup, "Tent North", new Vector3(0, 0, 130), rewardChest.transform),
                Tent(game.tentGroup, "Tent West", new Vector3(-160, 0, 0), rewardChest.transform),
            };
            var arrow = Make<TentDirectionHelper>(root, "Tent Direction");
            arrow.offset = new Vector3(0, 3, 0);
            Make<Transform>(arrow.transform, "Arrow", false);

            // The chest sits 40 m along +z from the spawn point. It is the Chest kind of
            // Draggable, the same component a camel's pelvis bone gets.
            var chest = Make<Draggable>(Point(root, "Treasure Chest Point", new Vector3(0, 0, 40)), "Treasure Chest");
            chest.draggableType = DraggableType.Chest;
            chest.With<Rigidbody>().mass = 20;
            // The collider mesh carries only bounds: 1.2 m wide, 0.9 m deep and 0.9 m tall,
            // centred 0.45 m up, so it spans from the pivot to 0.9 m above it.
            chest.With<MeshCollider>().sharedMesh = new Mesh { name = "Chest", bounds = new Bounds(new Vector3(0, 0.45f, 0), new Vector3(1.2f, 0.9f, 0.9f)) };

            Portals(root);
            Animals(root);

            var mobile = TestDrive.Input(root, false);
            var ui = Make<GamePlayUI>(root, "Game Play UI");
            // The HUD is built around the input object returned on the line above.
            var hud = TestDrive.Hud(ui.transform, mobile, true, true);
            // The extra buttons share a parent with the driving controls. The true argument lets
            // GetComponentInChildren find the VehicleInputView even while it is inactive.
            var buttons = hud.GetComponentInChildren<VehicleInputView>(true).transform;
            // helpButton holds the UITweenOdin added to the new button, so the click listener has
            // to be reached through GetComponent<Button>.
            game.helpButton = Make<Button>(buttons, "HelpButton").With<com.FenteRel.DOTweenExtension.UITweenOdin>();
            game.helpButton.GetComponent<Button>().onClick.AddListener(game.OnHelpButton);
            Make<Button>(buttons, "ChainButton").onClick.AddListener(game.AddChain);
            Make<Button>(buttons, "ReleaseChainButton").onClick.AddListener(game.RemoveChain);
            Make<Button>(buttons, "CameraButton").onClick.AddListener(game.cameraController.NextCameraMode);
            RewardChest(ui, game);
            Garage.Controls(ui);
            Activate();
        }

        // A tent: the "CamelPoint" trigger a towed camel or chest is delivered to, with the place the reward chest opens.
        static Transform Tent(Transform group, string name, Vector3 local, Transform rewardChest)
        {
            // A 10 x 4 x 10 box. Raising it by 2 m puts its base on the ground, so it spans y 0 to
            // 4.
            var tent = Box(group, name, Vector3.zero, new Vector3(10, 4, 10));
            tent.transform.localPosition = local + new Vector3(0, 2, 0);
            tent.isTrigger = true;
            tent.gameObject.tag = "CamelPoint";
            var point = tent.With<ChestPointHelper>();
            point.chestPoint = Make<Transform>(tent.transform, "Chest Point");
            // The -2 cancels the tent's 2 m lift, so the chest point is on the ground 3 m toward
            // +z from the tent centre, inside the tent's 10 m footprint.
            point.chestPoint.localPosition = new Vector3(0, -2, 3);
            point.rewardChest = rewardChest;
            return tent.transform;
        }

        // A 3 x 3 grid of map sections; each knows its eight neighbours (-1 at the edge of the map).
        static void Portals(Transform root)
        {
            var manager = Make<PortalsManager>(root, "Portals");
            manager.safeZoneRadius = 60;
            manager.config = ScriptableObject.CreateInstance<PortalsConfig>();
            // The config holds no portal data; every portal is made by the loop below.
            manager.config.portalData = new PortalData[0];
            // Neighbour offsets as (dx, dz), in slot order: +z, +x, -z, -x, then the diagonals
            // +x+z, +x-z, -x-z and -x+z.
            int[,] step = { { 0, 1 }, { 1, 0 }, { 0, -1 }, { -1, 0 }, { 1, 1 }, { 1, -1 }, { -1, -1 }, { -1, 1 } };
            for (int z = 0; z < 3; z++)
                for (int x = 0; x < 3; x++)
                {
                    // Ids run row by row from the -x, -z corner as id = z * 3 + x, so the centre
                    // portal is 4.
                    var portal = Make<Portal>(manager.transform, "Portal " + (z * 3 + x));
                    portal.id = z * 3 + x;
                    // Portal 0 sits at (-400, 0, -400) and portal 4 at the origin. Each bounds box
                    // is 400 m wide, so the nine portals cover -600 to 600 on both axes, exactly
                    // the dunes box, and they span y -100 to 100.
                    portal.transform.position = new Vector3((x - 1) * PortalSize, 0, (z - 1) * PortalSize);
                    portal.m_bounds = new Bounds(portal.transform.position, new Vector3(PortalSize, 200, PortalSize));
                    for (int i = 0; i < 8; i++)
                    {
                        int nx = x + step[i, 0], nz = z + step[i, 1];
                        // Neighbours outside the grid become -1. For example, portal 0 gets 3, 1,
                        // -1, -1, 4, -1, -1, -1, and the centre portal 4 gets 7, 5, 1, 3, 8, 2, 0,
                        // 6.
                        portal.adjacentPortals[i] = nx < 0 || nx > 2 || nz < 0 || nz > 2 ? -1 : nz * 3 + nx;
                    }
                    manager.portals.Add(portal);
                }
        }

        // The herd and the points it wanders between; the points move with the active portal.
        static void Animals(Transform root)
        {
            var animals = Make<AnimalManager>(root, "Animals");
            animals.portalTargets = Make<Transform>(animals.transform, "Camel Targets");
            // Both wander points are children of portalTargets, so moving that one transform moves
            // them together.
            animals.agentTargetPoints = new List<Transform>
            {
                Point(animals.portalTargets, "Camel Target Water", new Vector3(60, 0, -20)),
                Point(animals.portalTargets, "Camel Target Dune", new Vector3(0, 0, 80)),
            };
            var group = Make<CamelGroupController>(animals.transform, "Camel Herd");
            // Each camel starts on a wander point: the adult on the dune point at (0, 0, 80) and
            // the calf on the water point at (60, 0, -20).
            group.camels = new List<CamelController> { Camel(group.transform, "Camel", new Vector3(0, 0, 80)), Camel(group.transform, "Camel Calf", new Vector3(60, 0, -20)) };
            animals.camelGroups = new List<CamelGroupController> { group };
        }

        // A camel: walking body, its model, the ragdoll bones (the towed one is Draggable) and the triggers that notice a car.
        static CamelController Camel(Transform group, string name, Vector3 position)
        {
            var camel = Make<CamelController>(group, name);
            camel.transform.position = position;
            var body = camel.With<Rigidbody>();
            // The body is kinematic and has no gravity, so physics never moves it.
            body.isKinematic = true;
            body.useGravity = false;
            // The agent starts at speed 0; the controller is given a range of 0 to 1.5.
            camel.With<NavMeshAgent>().speed = 0;
            var capsule = camel.With<CapsuleCollider>();
            capsule.center = new Vector3(0, 1.2f, 0);
            capsule.radius = 0.6f;
            capsule.height = 2.6f;
            // Direction 2 lays the capsule along local Z: it is 2.6 m long with a 0.6 m radius,
            // centred 1.2 m up, so it reaches from 0.6 m to 1.8 m in height.
            capsule.direction = 2;
            camel.m_CapsuleColliders = new[] { capsule };
            camel.agentMinSpeed = 0;
            camel.agentMaxSpeed = 1.5f;
            camel.camel = Make<Transform>(camel.transform, "Model");
            camel.camelAnimator = camel.camel.With<Animator>();
            camel.camelHit = Resources.Load<FmodSoundEvent>("Sound/Free Roam/Camel Hit");
            camel.carBodyHit = Resources.Load<FmodSoundEvent>("Sound/Free Roam/Car Body Hit");
            camel.With<CamelRagdollController>();

            // The ragdoll bones sit under the model. The pelvis is 1.2 m up, level with the
            // capsule centre, and the head is 0.6 m above the pelvis and 1.3 m ahead of it.
            var pelvis = Make<Rigidbody>(camel.camel, "Pelvis");
            pelvis.transform.localPosition = new Vector3(0, 1.2f, 0);
            Bone(pelvis, new Vector3(0.8f, 0.8f, 1.6f)).With<Draggable>();
            var head = Make<Rigidbody>(pelvis.transform, "Head");
            head.transform.localPosition = new Vector3(0, 0.6f, 1.3f);
            Bone(head, new Vector3(0.4f, 0.4f, 0.6f)).With<JointHelper>();

            // The large 30 x 4 x 30 trigger reaches about 15 m to each side and triggers the
            // scream. The 3 x 2.5 x 3.5 trigger fires only close to the body and triggers the
            // death.
            Detector(camel, "CarDetectDetector", new Vector3(30, 4, 30)).AddListener(camel.OnCarDetectScream);
            Detector(camel, "Car Hit Detector", new Vector3(3, 2.5f, 3.5f)).AddListener(camel.OnCarDetectDeath);
            return camel;
        }

        /// <summary>
        /// Gives a bone a MeshCollider whose mesh carries only bounds of the given size, centred on
        /// the bone.
        /// </summary>
        static Rigidbody Bone(Rigidbody bone, Vector3 size)
        {
            bone.With<MeshCollider>().sharedMesh = new Mesh { name = bone.name, bounds = new Bounds(Vector3.zero, size) };
            return bone;
        }

        /// <summary>
        /// Builds a trigger box on the camel and returns a new TriggerEvent for the caller to
        /// attach a handler to.
        /// </summary>
        static TriggerEvent Detector(CamelController camel, string name, Vector3 size)
        {
            var box = Box(camel.transform, name, Vector3.zero, size);
            // Lifting the box by half its height puts its base at the camel's feet; the 4 m box
            // goes up 2 m and the 2.5 m box 1.25 m.
            box.transform.localPosition = new Vector3(0, size.y / 2, 0);
            box.isTrigger = true;
            var handler = box.With<TriggerEventHandler>();
            handler.triggerEvent = new TriggerEvent();
            return handler.triggerEvent;
        }

        // The chest opening screen: rewards from the chest data, the opening timeline (its end reveals the rewards) and
        // the close button, which also hands the camera back to the driver.
        static void RewardChest(GamePlayUI ui, OfflineModeGameManager game)
        {
            var view = View<DailyRewardChestView>(ui);
            var item = Make<RewardChestItem>(view.transform, "Reward Item", false);
            item.itemTween = Tween(item.transform, "Item");
            // The item made above serves as the template the view uses for each reward.
            view.rewardPrefab = item.gameObject;
            view.rewardRectParent = Make<RectTransform>(view.transform, "Rewards");
            view.rewardData = Resources.Load<RewardChestData>("RewardChestData");
            view.chestPlayable = Make<PlayableDirector>(view.transform, "Chest Opening");
            view.chestPlayable.duration = 2;
            // The director's stopped event is what calls OnCompleteChestAnimation; nothing on a
            // timeline triggers it.
            view.chestPlayable.stopped += d => view.OnCompleteChestAnimation();
            view.closeButton = Make<CustomButton>(view.transform, "Close");
            // Listeners run in the order they were added: the view hides first, then the manager
            // is told the chest reward is done.
            view.closeButton.onClick.AddListener(() => view.Hide());
            view.closeButton.onClick.AddListener(game.OnChestRewardComplete);
            view.visualChest = Make<RewardChestMaterialSetter>(view.transform, "Chest");
            // Only ChestType.Metal has a material; no other chest type has an entry in this
            // dictionary.
            view.visualChest.rewardChestMaterials = new Dictionary<ChestType, Material> { { ChestType.Metal, Resources.Load<Material>("Chests/Metal") } };
            view.visualChest.chestRendereres = new[] { Make<MeshRenderer>(view.visualChest.transform, "Chest Mesh") };
        }
    }
}
