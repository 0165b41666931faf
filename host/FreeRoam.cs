// The free roam scene. In a Photon room it is the online free roam: six start places in the dunes, FreeRoamGameManager
// with its scene PhotonView, the player's input, the pro and watch cameras, the sky dome, the minimap and its vehicle
// marker, the name tags of the other players (OnlinePlayerNamesManager), the race HUD, and the third-person character
// (its spawner, the camera parts it drives and a parked car with a driver's rig to get into). Outside a room the same
// scene name is the offline free roam, which OfflineFreeRoam builds.
using Cinemachine;
using com.FenteRel.Network;
using FenteRel.CharacterController;
using FenteRel.CSD;
using FenteRel.CSD.Utility;
using FenteRel.ThirdPersonController.Integrations.EVP;
using Opsive.ThirdPersonController;
using UnityEngine;
using VehiclePhysics;
using static Host.Build;
using static Host.OnlineScene;

namespace Host
{
    public static class FreeRoam
    {
        public static void Build()
        {
            if (PhotonNetwork.room == null) { OfflineFreeRoam.Build(); return; }
            var root = Make<Transform>(null, "FreeRoam");
            Ground(root, 1000);
            var dunes = Make<Transform>(root, "Dunes");

            // The third-person character: its spawner (made first, so it gives the camera its character before the
            // camera's scripts start) and, further on, the character parts of the main camera and a parked car.
            var character = Make<FenteRel.CharacterController.GameManager>(root, "Character Game Manager");
            character.playerPrefabs = new[] { new SpawnPrefab { id = "0", prefab = Resources.Load<GameObject>("Network Player") } };
            character.gameType = GameType.Multiplayer;

            var game = Make<FreeRoamGameManager>(root, "Free Roam Game Manager");
            SceneView(game, 2);
            game.spawnTargets = new Transform[6];
            for (int i = 0; i < 6; i++) game.spawnTargets[i] = Point(dunes, "Start " + (i + 1), new Vector3(-10 + 4 * i, 0, 0));
            game.gameplayCar = GameplayCar;
            game.cameraController = game.proCamera = Camera(root);
            DollyCamera(root, "Main Dolly Cam");
            game.cinemachineCamera = game.proCamera.GetComponent<CinemachineBrain>();
            game.watchCamera = VirtualCamera(root, "Watch Cam", false);
            game.watchCamGO = game.watchCamera.gameObject;
            game.skyDome = Make<TargetFollow>(root, "Sky Dome");
            game.miniMap = Make<bl_MiniMap>(root, "MiniMap");
            game.vehicleMapMarkerPrefab = Make<Transform>(game.miniMap.transform, "Vehicle Map Marker", active: false).gameObject;

            game.proCamera.With<VPCameraController>();
            game.proCamera.With<CameraHandler>();
            var zoom = ScriptableObject.CreateInstance<CameraState>();
            zoom.name = "ZoomToggle";
            game.proCamera.With<CameraController>().CameraStates = new[] { zoom };
            game.proCamera.With<CameraZoomHandler>();
            var parked = Object.Instantiate(Resources.Load<GameObject>("Hawk/Hawk"), new Vector3(12, 0, 20), Quaternion.identity, root);
            parked.name = "Parked Car";
            parked.AddComponent<VehicleDisabler>();
            DriveRig(parked.transform);

            Input(root);
            Names(root, game.proCamera.GetComponent<Camera>());

            Hud(root);
            Activate();
        }

        // Where the driver sits and holds the wheel, for the character's IK when it gets in.
        static void DriveRig(Transform car)
        {
            var rig = Make<DriveRig>(car, "Drive Rig");
            rig.root = Point(rig.transform, "Seat", car.position + new Vector3(-0.4f, 0.4f, 0));
            rig.leftHand = Point(rig.transform, "Left Hand", car.position + new Vector3(-0.6f, 1f, 0.5f));
            rig.rightHand = Point(rig.transform, "Right Hand", car.position + new Vector3(-0.2f, 1f, 0.5f));
            rig.leftFoot = Point(rig.transform, "Left Foot", car.position + new Vector3(-0.5f, 0.2f, 1f));
            rig.rightFoot = Point(rig.transform, "Right Foot", car.position + new Vector3(-0.3f, 0.2f, 1f));
            rig.leftThigh = Point(rig.transform, "Left Thigh", car.position + new Vector3(-0.5f, 0.5f, 0.2f));
            rig.rightThigh = Point(rig.transform, "Right Thigh", car.position + new Vector3(-0.3f, 0.5f, 0.2f));
            rig.leftElbowGoal = Point(rig.transform, "Left Elbow", car.position + new Vector3(-0.8f, 0.8f, 0.2f));
            rig.rightElbowGoal = Point(rig.transform, "Right Elbow", car.position + new Vector3(0f, 0.8f, 0.2f));
            rig.leftKneeGoal = Point(rig.transform, "Left Knee", car.position + new Vector3(-0.5f, 0.7f, 0.6f));
            rig.rightKneeGoal = Point(rig.transform, "Right Knee", car.position + new Vector3(-0.3f, 0.7f, 0.6f));
        }
    }
}
