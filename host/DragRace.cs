// The drag race scene: two lanes to a quarter-mile finish line, DragRaceGameManager with its scene PhotonView, the
// player's input, the cut-scene cameras, the race HUD with the results view and the gear-shift effects.
using System.Linq;
using FenteRel;
using FenteRel.CSD;
using FenteRel.CSD.Data;
using FenteRel.CSD.UI;
using FenteRel.VPExtensions;
using UnityEngine;
using VehiclePhysics;
using static Host.Build;
using static Host.OnlineScene;

namespace Host
{
    public static class DragRace
    {
        /// <summary>
        /// Sets the game manager's lanes, finish, replay and camera assets first, then the
        /// cut-scene cameras, then the HUD with its results view and gear-shift particles.
        /// </summary>
        public static void Build()
        {
            var root = Make<Transform>(null, "DragRace");
            Ground(root, 700);
            var track = Make<Transform>(root, "Track");

            var game = Make<DragRaceGameManager>(root, "Drag Race Game Manager");
            SceneView(game, 2);
            // There are two lanes, at x = -2.5 and 2.5, five units apart, so the race holds two
            // cars.
            game.spawnTargets = new[] { Point(track, "Lane 1", new Vector3(-2.5f, 0, 0)), Point(track, "Lane 2", new Vector3(2.5f, 0, 0)) };
            // The finish point is 402 units ahead of the lanes, the quarter mile of 402.3 metres
            // rounded down.
            game.finishLine = Point(track, "Finish Line", new Vector3(0, 0, 402));
            game.testDriveReplayAsset = Resources.Load<VPReplayAsset>("Garage/Car In Replay");
            game.gameplayCar = GameplayCar;
            game.raceCameraSet = Resources.Load<FenteRel.ProCamera.CameraSet>("Cameras/Race Camera Set");

            Input(root);
            var cameras = Make<CutSceneCameraController>(root, "Cut Scene Cameras");
            cameras.proCamera = Camera(root);
            // Only the first start camera is made without the false argument that the other dolly
            // cameras here pass.
            cameras.startCutSceneCameras = new[] { DollyCamera(cameras.transform, "Start Cam 1"), DollyCamera(cameras.transform, "Start Cam 2", false) };
            cameras.mainDollyCamera = DollyCamera(cameras.transform, "Main Dolly Cam", false);
            cameras.finishCutSceneCameras = new[] { DollyCamera(cameras.transform, "Finish Cam", false) };
            // Camera switches are given a range from 1 to 3, held as a Vector2.
            cameras.switchTimeRange = new Vector2(1, 3);

            var ui = Hud(root);
            var results = View<DragRaceStatesView>(ui);
            Tweens(results);
            // There is one reward config for every RewardType value. Key pays in the Key currency
            // and every other type pays in Coin.
            results.rewardConfigs = System.Enum.GetValues(typeof(RewardType)).Cast<RewardType>().ToDictionary(t => t,
                t => new RaceRewardData { currencyType = t == RewardType.Key ? CurrencyType.Key : CurrencyType.Coin });
            // The reward item is an inactive template, and the results view keeps its GameObject
            // as the prefab.
            var item = Make<RaceRewardItem>(results.transform, "Reward Item", active: false);
            item.tween = item.With<com.FenteRel.DOTweenExtension.UITweenOdin>();
            results.rewardPrefab = item.gameObject;

            var fx = Make<DragRaceGearShiftFX>(ui.transform, "Gear Shift FX");
            // There is one particle system per GearShiftType value, named after the value plus "
            // Shift", under the effects object.
            fx.shiftParticles = System.Enum.GetValues(typeof(VPVehicleSpecification.GearShiftType)).Cast<VPVehicleSpecification.GearShiftType>()
                .ToDictionary(t => t, t => Make<ParticleSystem>(fx.transform, t + " Shift"));
            Activate();
        }
    }
}
