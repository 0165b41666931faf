// The climbing challenge scene: four start places at the foot of the climb, the GameFinish trigger at its top,
// ChallengeModeGameManager with its scene PhotonView, the camera rig that watches the turn player, the race HUD with
// the turn order, game state and results views.
using System.Collections.Generic;
using Cinemachine;
using FenteRel.CSD;
using FenteRel.CSD.UI;
using FenteRel.Utility;
using UnityEngine;
using static Host.Build;
using static Host.OnlineScene;

namespace Host
{
    public static class ClimbingChallenge
    {
        /// <summary>
        /// The game manager's points and camera are set first, because the camera rig below reads
        /// its camera controller, first start point and finish line. The HUD views are built after
        /// that.
        /// </summary>
        public static void Build()
        {
            var root = Make<Transform>(null, "ClimbingChallenge");
            Ground(root, 400);
            var track = Make<Transform>(root, "Track");

            var game = Make<ChallengeModeGameManager>(root, "Challenge Mode Game Manager");
            SceneView(game, 2);
            game.spawnTargets = new Transform[4];
            game.turnOverCarTargets = new Transform[4];
            // Four players. Start i sits at x = -6 + 4i, giving -6, -2, 2 and 6. Each parking
            // point shares its start's x and sits 20 units back at z = -20.
            for (int i = 0; i < 4; i++)
            {
                game.spawnTargets[i] = Point(track, "Start " + (i + 1), new Vector3(-6 + 4 * i, 0, 0));
                game.turnOverCarTargets[i] = Point(track, "Parking " + (i + 1), new Vector3(-6 + 4 * i, 0, -20));
            }
            // The finish trigger stands 150 along the track, the same z that the high cameras and
            // the dolly path end at.
            game.finishLine = Line(track, "Game Finish", 150, "GameFinish").transform;
            game.gameplayCar = GameplayCar;

            Input(root);
            game.cameraController = Camera(root);
            DollyCamera(root, "Main Dolly Cam");
            var rig = Make<ChallengeModeCameraManager>(root, "Challenge Cameras");
            // The rig shares the game manager's camera controller, and the CinemachineBrain is
            // taken from that controller's object, so game.cameraController must be set first.
            rig.proCamera = game.cameraController;
            rig.cinemachineCamera = game.cameraController.GetComponent<CinemachineBrain>();
            rig.orbitCamera = Make<CinemachineFreeLook>(rig.transform, "Orbit Cam");
            var mixing = Make<CinemachineMixingCamera>(rig.transform, "Mixing Cam");
            rig.mixingCamera = mixing.With<MixingCameraTracking>();
            // Each side has a camera pair running from low at the foot (y 5, z 0) to high at the
            // finish (y 30, z 150).
            rig.mixingCamera.vCamsLeft = new[] { Point(mixing.transform, "Left Low", new Vector3(-20, 5, 0)), Point(mixing.transform, "Left High", new Vector3(-20, 30, 150)) };
            // The two curves cross: the first falls from 1 to 0 and the second rises from 0 to 1.
            // At t = 0.5 both give 0.5.
            rig.mixingCamera.cameraBlendCurves = new[] { AnimationCurve.Linear(0, 1, 1, 0), AnimationCurve.Linear(0, 0, 1, 1) };
            rig.mixingCamera.vCamsRight = new[] { Point(mixing.transform, "Right Low", new Vector3(20, 5, 0)), Point(mixing.transform, "Right High", new Vector3(20, 30, 150)) };
            VirtualCamera(mixing.transform, "Mixing Child");
            var dolly = VirtualCamera(rig.transform, "Watch Dolly Cam");
            var path = Make<CinemachinePathBase>(track, "Dolly Track");
            // The dolly path runs beside the climb, from (-15, 5, 0) at the foot to (-15, 20, 150)
            // at the finish.
            path.m_Waypoints = new[] { new Vector3(-15, 5, 0), new Vector3(-15, 20, 150) };
            dolly.With<CinemachineTrackedDolly>().m_Path = path;
            rig.watchDollyTrackCamera = dolly.With<TrackedDollyOrbit>();
            rig.watchDollyTrackCamera.virtualCamera = dolly;
            rig.watchDollyTrackCamera.manualAutoTrack = true;
            // The dolly's start and finish targets are the first start point and the finish line,
            // so both must be filled before this.
            rig.watchDollyTrackCamera.startTarget = game.spawnTargets[0];
            rig.watchDollyTrackCamera.finishTarget = game.finishLine;
            // The rig switches among these three camera objects: orbit, mixing and watch dolly.
            rig.cameras = new[] { rig.orbitCamera.gameObject, mixing.gameObject, dolly.gameObject };

            Names(root, game.cameraController.GetComponent<Camera>());
            var ui = Hud(root);
            var players = View<ClimbingChallengePlayersView>(ui);
            players.playerNameTexts = new List<TMPro.TMP_Text>();
            // One name text per player, four in all, to match the four start points.
            for (int i = 0; i < 4; i++) players.playerNameTexts.Add(Make<TMPro.TextMeshProUGUI>(players.transform, "Player " + (i + 1)));
            View<ChallengeModeGameStateView>(ui);
            var stats = View<ClimbingChallengeStatsView>(ui);
            Tweens(stats);
            stats.playersStatsView = new ClimbingChallengePlayerStatsView[4];
            // Four per-player stats views, created in start order.
            for (int i = 0; i < 4; i++) stats.playersStatsView[i] = Make<ClimbingChallengePlayerStatsView>(stats.transform, "Player Stats " + (i + 1));
            stats.totalRewardItem = RewardItem(stats.transform, "Total Reward");
            stats.rewardItems = new Dictionary<RewardType, RaceRewardItem>
            {
                { RewardType.RacePrize, RewardItem(stats.transform, "Race Prize") },
                { RewardType.TimeBonus, RewardItem(stats.transform, "Time Bonus") },
            };
            // The time bonus curve rises linearly from 0 to 0.5 over 0 to 1, so an input of 0.5
            // gives 0.25.
            stats.timeBonusRewardCurve = AnimationCurve.Linear(0, 0, 1, 0.5f);
            Activate();
        }

        /// <summary>
        /// Each reward item starts inactive and keeps the UITweenOdin added to its own object.
        /// </summary>
        static RaceRewardItem RewardItem(Transform parent, string name)
        {
            var item = Make<RaceRewardItem>(parent, name, active: false);
            item.tween = item.With<com.FenteRel.DOTweenExtension.UITweenOdin>();
            return item;
        }
    }
}
