/*
 * Drives the online modes end to end through the UI. Each test starts the game connected under a
 * saved name, taps views by type and method name, and has the host's Remote add rooms, join,
 * leave, spawn cars and send RPCs on behalf of the other players. Shown finds the active instance
 * of a view, so assertions read what is on screen, and Scene reports which scene was loaded.
 * StartConnected must come first in every online test, and HostRoom expects the mode selection
 * view to be showing, as it is right after connecting. The tests share the "world" collection, so
 * xUnit runs them one after another, never in parallel.
 */
using System.Linq;
using System.Reflection;
using FenteRel.CSD;
using FenteRel.CSD.Data;
using FenteRel.CSD.UI;
using FenteRel.ThirdPersonController.Integration.Photon;
using FenteRel.ThirdPersonController.Integrations.EVP;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace CSD.Tests
{
    // Jobs 21-25: the lobby and rooms, the drag race, the climbing challenge, free roam online and the character, on the
    // Photon stand-in; the other players are played by the host's Remote.
    [Collection("world")]
    public class OnlineTests : WorldTest
    {
        /// <summary>
        /// With several views of one type, the first active one is returned. Null means none is
        /// showing, which lets a test assert that a view such as the loading view has closed.
        /// </summary>
        static T Shown<T>() where T : View
        {
            return Object.FindObjectsOfType<T>().FirstOrDefault(v => v.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Compared against mode scene names such as FreeRoam, DragRace or Garage to check where a
        /// start or a cancel led.
        /// </summary>
        static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

        // A player who saved a name: the next start logs in to Photon with it (DataManager's auto-login).
        static void StartConnected(string name = "Ana")
        {
            StartGame();
            Run(5f);
            // The name and the tutorial flag are set only after the first start has run, so that
            // Restart comes up with a name to log in with and past the tutorial.
            Manager.DataManager.UserName = name;
            Manager.DataManager.IsTutorialPlayed = true;
            Restart();
            // The same six seconds suffice in ConnectingReportsSuccessOnce for
            // PhotonNetwork.connected to hold, and every later online step relies on it.
            Run(6f);
        }

        // Our own room of the mode, from the room list's create view, with the other players joined.
        static void HostRoom(string modeButton, params string[] others)
        {
            // Each tap is followed by a short run so that the next view is showing before it is
            // tapped.
            Tap("GameModeSelectionView", modeButton);
            Run(0.5f);
            Tap("GameListView", "OnCreateNewEventButton");
            Run(0.5f);
            Tap("CreateGameView", "OnCreateButton");
            Run(1f);
            // Players join only after the create button's wait, once our room exists; with no
            // names given the room stays ours alone.
            foreach (var p in others) Tap("Remote", "Join", p, "1");
            Run(0.5f);
        }

        [Fact]
        public void LobbyListsTheModesRoomsJoinsLeavesAndTheHostStartsTheGame()
        {
            StartConnected();
            Assert.True(PhotonNetwork.connected);
            Assert.Equal("Ana", PhotonNetwork.player.NickName);
            // Two free roam rooms with two and one players and one drag race room: the free roam
            // list must show 2 rooms and 3 players and leave the drag race room out.
            Tap("Remote", "AddRoom", "Dunes", "FreeRoam", "6", "Sam,Kim");
            Tap("Remote", "AddRoom", "Sandstorm", "FreeRoam", "6", "Lee");
            Tap("Remote", "AddRoom", "Strip", "DragRace", "2", "Max");
            Tap("GameModeSelectionView", "OnFreeRoamButton");
            Run(1f);
            var list = Shown<GameListView>();
            Assert.Equal("2", list.totalRoomText.text);
            Assert.Equal("3", list.totalPlayerText.text);
            // Ordering by serial number makes the expected order independent of the order in which
            // the elements were created.
            Assert.Equal(new[] { "Dunes", "Sandstorm" }, Object.FindObjectsOfType<GameElementView>().Where(e => e.gameObject.activeInHierarchy)
                .OrderBy(e => e.serialNoText.text).Select(e => e.gameNameText.text));

            Tap("GameElementView", "OnJoin");
            Run(1f);
            var stat = Shown<GameStatView>();
            // Joining someone else's room lists its players first and us last, with the start
            // button hidden; it appears below, once we create the room ourselves.
            Assert.Equal(new[] { "Sam", "Kim", "Ana" }, stat.playerElements.Where(p => p.gameObject.activeSelf).Select(p => p.userNameText.text));
            Assert.False(stat.startGameBtnObj.activeSelf);
            Tap("GameStatView", "OnLeaveRoom");
            Run(1f);
            // Leaving clears PhotonNetwork.room and returns to the room list, from which a new
            // room is created without going back to mode selection.
            Assert.Null(PhotonNetwork.room);
            Assert.NotNull(Shown<GameListView>());

            Tap("GameListView", "OnCreateNewEventButton");
            Run(0.5f);
            Tap("CreateGameView", "OnCreateButton");
            Run(1f);
            Tap("Remote", "Join", "Lee");
            Run(0.5f);
            stat = Shown<GameStatView>();
            // As creator, the start button shows and the player list begins with us.
            Assert.True(stat.startGameBtnObj.activeSelf);
            Assert.Equal(new[] { "Ana", "Lee" }, stat.playerElements.Where(p => p.gameObject.activeSelf).Select(p => p.userNameText.text));
            Tap("GameStatView", "OnStartGame");
            Run(4f);
            // Starting marks the room as running in its custom properties and loads the mode's own
            // scene.
            Assert.Equal(true, PhotonNetwork.room.CustomProperties["IsGameRunning"]);
            Assert.Equal("FreeRoam", Scene);
        }

        [Fact]
        public void ConnectingReportsSuccessOnce()
        {
            StartGame();
            Run(5f);
            Manager.DataManager.UserName = "Ana";
            Restart();
            // The handler is added after Restart but before the wait, so it sees the auto-login's
            // connection; a repeated success event would make the count 2.
            int connected = 0;
            com.FenteRel.Network.NetworkListener.onConnectionSuccess += () => connected++;
            Run(6f);
            Assert.True(PhotonNetwork.connected);
            Assert.Equal(1, connected);
        }

        [Fact]
        public void JoiningARoomThatIsGoneSaysSoAndAClimbWithoutOpponentIsCancelled()
        {
            StartConnected();
            Tap("Remote", "AddRoom", "Dunes", "FreeRoam", "6", "Sam");
            Tap("GameModeSelectionView", "OnFreeRoamButton");
            Run(1f);
            // The room's only player leaves after the list was shown, so the entry is still tapped
            // but the join fails with a message and PhotonNetwork.room stays null.
            Tap("Remote", "Leave", "Sam");
            Tap("GameElementView", "OnJoin");
            Run(1f);
            Assert.Equal("JOIN ROOM FAILED", Shown<MessageView>().detailText.text);
            Assert.Null(PhotonNetwork.room);

            // Dismissing the message and backing out of the list returns to mode selection, where
            // HostRoom begins.
            Tap("MessageView", "OnOkButton");
            Tap("GameListView", "OnBackButton");
            HostRoom("OnClimbingRaceButton");
            // Alone in a climbing room the start button is not interactable; OnStartGame is still
            // called directly to reach the path where a race without an opponent is cancelled and
            // the game returns to the Garage.
            Assert.False(Shown<GameStatView>().startGameButton.interactable);
            Tap("GameStatView", "OnStartGame");
            Run(4f);
            Assert.Equal("RACE CANCEL", Shown<MessageView>().titleText.text);
            Tap("MessageView", "OnOkButton");
            Run(2f);
            Assert.Equal("Garage", Scene);
        }

        // Kim joins the quick match, the race starts, both drive; Kim's slower run arrives by RPC: a win paid out.
        [Fact]
        public void DragRaceAgainstAnOpponentPaysTheWinnersRewardsAndCountsTheWin()
        {
            StartConnected();
            // Balances are read before the race, so the payout is checked as a difference.
            long coins = Manager.DataManager.currencies.GetCurrency(CurrencyType.Coin);
            long keys = Manager.DataManager.currencies.GetCurrency(CurrencyType.Key);
            Tap("GameModeSelectionView", "OnDragRaceButton");
            Run(1f);
            Tap("Remote", "Join", "Kim", "1");
            Run(5f);
            Assert.Equal("DragRace", Scene);
            var race = Manager.GetManager<DragRaceGameManager>();
            Assert.True(RunUntil(() => Powered(race.myCarController.LinkedCarConfigController)));   // ready for the countdown
            // The opponent's car is spawned before the ready RPC, so the manager has a car to link
            // when the RPC arrives.
            Tap("Remote", "Spawn", "Kim", "NetworkDragRaceCarController", "1");
            Tap("Remote", "Rpc", "DragRaceGameManager", "OnPlayerReady_RPC", "Kim");
            Assert.NotNull(race.opponentCarController);
            // The countdown runs out, then four gear-up taps follow at 2.5 s intervals.
            Run(4.5f);
            for (int i = 0; i < 4; i++)
            {
                Run(2.5f);
                Tap("MobileInput", "OnGearUpButton");
            }
            Run(20f);
            Assert.True(race.myState.crossedFinishLine);
            // Shift states start at key 1, and four gear-ups give at least four entries.
            Assert.Equal(1, race.shiftStates.Keys.Min());
            Assert.True(race.shiftStates.Count >= 4);
            // The rival's run goes from 0 to 99 s, slower than ours, so our result stands as a
            // win.
            Tap("Remote", "Rpc", "DragRaceGameManager", "OnOpponentFinished_RPC", "Kim",
                "{\"playerName\":\"Kim\",\"raceStartTime\":0,\"raceEndTime\":99,\"raceFinishSpeed\":90,\"crossedFinishLine\":true}");
            Run(15f);
            var results = Shown<DragRaceStatesView>();
            Assert.Equal("Kim", results.rivalNameText.text);
            Assert.Equal(1, (int)Manager.DataManager.DragRaceWinCount);
            // The win pays the base race prize and one key, and the coin total shown equals the
            // change in the balance, so everything listed is credited.
            Assert.Equal(race.rewardConfig.basePrice, results.rewardConfigs[RewardType.RacePrize].totalReward);
            Assert.Equal(1, results.rewardConfigs[RewardType.Key].totalReward);
            Assert.Equal(int.Parse(results.totalCoins.text), Manager.DataManager.currencies.GetCurrency(CurrencyType.Coin) - coins);
            Assert.Equal(keys + 1, Manager.DataManager.currencies.GetCurrency(CurrencyType.Key));
        }

        // Kim's faster run arrives only after my result was judged a win: a loss after all, neither counted nor paid,
        // whatever amounts the scene's prize and key entries were saved with.
        [Fact]
        public void ALateFasterRivalTurnsTheWinIntoALossThatIsNeitherCountedNorPaid()
        {
            StartConnected();
            long keys = Manager.DataManager.currencies.GetCurrency(CurrencyType.Key);
            Tap("GameModeSelectionView", "OnDragRaceButton");
            Run(1f);
            Tap("Remote", "Join", "Kim", "1");
            Run(5f);
            var race = Manager.GetManager<DragRaceGameManager>();
            Assert.True(RunUntil(() => Powered(race.myCarController.LinkedCarConfigController)));
            Tap("Remote", "Spawn", "Kim", "NetworkDragRaceCarController", "1");
            Tap("Remote", "Rpc", "DragRaceGameManager", "OnPlayerReady_RPC", "Kim");
            // The results view is fetched while still hidden, so its saved amounts can be
            // overwritten before the race ends; the asserts below show the loss zeroes the prize
            // anyway.
            var results = Manager.GetManager<ChallengeModeUI>().GetView<DragRaceStatesView>();
            results.rewardConfigs[RewardType.RacePrize].totalReward = 600;
            results.rewardConfigs[RewardType.Key].totalReward = 1;
            // Waits until our own result has been judged and shown, before the rival's result
            // arrives.
            Assert.True(RunUntil(() => results.gameObject.activeSelf));
            // A finish at 1 s beats ours and turns the win into a loss: the win count stays 0, the
            // prize entry is reset to 0 and no key is added.
            Tap("Remote", "Rpc", "DragRaceGameManager", "OnOpponentFinished_RPC", "Kim",
                "{\"playerName\":\"Kim\",\"raceStartTime\":0,\"raceEndTime\":1,\"raceFinishSpeed\":90,\"crossedFinishLine\":true}");
            Run(15f);
            Assert.Equal(0, (int)Manager.DataManager.DragRaceWinCount);
            Assert.Equal(0, results.rewardConfigs[RewardType.RacePrize].totalReward);
            Assert.Equal(keys, Manager.DataManager.currencies.GetCurrency(CurrencyType.Key));
        }

        // The start trigger's intro shots with a single start camera: each switch comes back to that camera.
        [Fact]
        public void DragRaceIntroWithOneStartCameraStaysOnIt()
        {
            StartConnected();
            Tap("GameModeSelectionView", "OnDragRaceButton");
            Run(1f);
            Tap("Remote", "Join", "Kim", "1");
            Run(5f);
            Assert.Equal("DragRace", Scene);
            var cameras = FenteRel.CutSceneCameraController.Instance;
            // Only the first start camera is kept, so every shot switch can only land on it.
            cameras.startCutSceneCameras = new[] { cameras.startCutSceneCameras[0] };
            // The start trigger is fired by hand with our car's collider, as if the car had driven
            // into it.
            cameras.OnStartTrigger(Manager.GetManager<DragRaceGameManager>().myCarController.linkedCar.GetComponentInChildren<Collider>());
            Run(7f);   // past two shots; Kim is not ready, so the countdown does not start
            Assert.True(cameras.startCutSceneCameras[0].gameObject.activeSelf);
        }

        // With nobody joining the quick match in time, the race is run against the AI opponent.
        [Fact]
        public void DragRaceAloneIsRunAgainstTheAI()
        {
            StartConnected();
            Tap("GameModeSelectionView", "OnDragRaceButton");
            // Twenty-five seconds with nobody joining: the quick match stops waiting and loads the
            // race against the AI.
            Run(25f);
            Assert.Equal("DragRace", Scene);
            var race = Manager.GetManager<DragRaceGameManager>();
            Assert.True(RunUntil(() => Powered(race.myCarController.LinkedCarConfigController) && race.opponentCarController != null
                && Powered(race.opponentCarController.LinkedCarConfigController)));
            // The opponent state carries the name from the game manager's AI config.
            Assert.Equal(Manager.GameManager.dragRaceAiConfig.playerName, race.opponentState.playerName);
            var exceptions = new System.Collections.Generic.List<string>();
            // Exceptions logged during the race are collected, so an error thrown anywhere fails
            // the test, not only a failed assert.
            System.Action<string, string> onLog = (kind, message) => { if (kind == "Exception") exceptions.Add(message); };
            UnityHost.LogWritten += onLog;
            Run(60f);
            UnityHost.LogWritten -= onLog;
            Assert.True(race.opponentState.crossedFinishLine);
            Assert.NotNull(Shown<DragRaceStatesView>());
            Assert.True(race.myState.timeTo60 - race.myState.raceStartTime > 1f);   // in neutral until the countdown ends
            Assert.IsType<FenteRel.ProCamera.SideTrackDollyDragRace>(FenteRel.ProCamera.ProCameraController.Instance.CurrentCameraMode);   // the race camera set
            Assert.Empty(exceptions);
        }

        // Three players take turns: mine to the GameFinish trigger, then Lee's and Bo's runs by RPC; the ranking and
        // the winner's coins.
        [Fact]
        public void ClimbingChallengeTurnsRankThePlayersAndPayTheWinner()
        {
            StartConnected();
            HostRoom("OnClimbingRaceButton", "Lee", "Bo");
            Tap("GameStatView", "OnStartGame");
            Run(4f);
            Assert.Equal("ClimbingChallenge", Scene);
            var game = Manager.GetManager<ChallengeModeGameManager>();
            Assert.True(RunUntil(() => Powered(game.myCarController.LinkedCarConfigController)));   // before the turns start
            // Both remote cars are spawned before their ready RPCs, so each ready player already
            // has a car.
            Tap("Remote", "Spawn", "Lee", "NetworkChallengeModeCarController", "1", "-2");
            Tap("Remote", "Spawn", "Bo", "NetworkChallengeModeCarController", "0", "2");
            Tap("Remote", "Rpc", "ChallengeModeGameManager", "OpponentReady_RPC", "Lee");
            Tap("Remote", "Rpc", "ChallengeModeGameManager", "OpponentReady_RPC", "Bo");
            Run(1f);
            // Once all three are ready, the players view numbers them, with the second entry
            // showing the first remote player.
            Assert.Equal("2. Lee", Shown<ClimbingChallengePlayersView>().playerNameTexts[1].text);
            // The coin balance is read before the turns, so the winner's payout is checked as a
            // difference.
            long coins = Manager.DataManager.currencies.GetCurrency(CurrencyType.Coin);
            Run(10f);
            Tap("ChallengeModeGamePlayView", "OnControlClick");   // back from the controls screen, the HUD is back
            Tap("ControlsView", "Hide");
            Run(1f);
            Assert.NotNull(Shown<ChallengeModeGamePlayView>());
            Assert.NotEqual("", Shown<ChallengeModeGamePlayView>().speedoMeter.speedText.text);   // the HUD's gauge follows my car
            // By now our turn has ended at the GameFinish trigger, inside the time limit.
            Run(29f);
            Assert.True(game.gameStates[0].isPlayed);
            Assert.False(game.gameStates[0].isTimeOut);
            // The remote turns are reported 20 s apart, each one after the previous turn has
            // finished.
            Tap("Remote", "Rpc", "ChallengeModeGameManager", "OnPlayerFinishChallenge_RPC", "Lee", "2|40.5|150.0|false");
            Run(20f);
            Tap("Remote", "Rpc", "ChallengeModeGameManager", "OnPlayerFinishChallenge_RPC", "Bo", "3|90.0|80.0|true");
            Run(10f);
            var stats = Shown<ClimbingChallengeStatsView>();
            // The final ranking puts us first, and the third row's distance reads 80m.
            Assert.Equal(new[] { "Ana", "Lee", "Bo" }, stats.playersStatsView.Where(v => v.gameObject.activeSelf).Select(v => v.playerNameText.text));
            Assert.Equal("80m", stats.playersStatsView[2].distanceText.text);
            // The race prize is the view's multiplier times three for the three players, and the
            // total reward lands on the coin balance.
            Assert.Equal(stats.rewardMultiplier * 3, stats.rewardItems[RewardType.RacePrize].reward.totalReward);
            Assert.Equal(coins + stats.totalRewardItem.reward.totalReward, Manager.DataManager.currencies.GetCurrency(CurrencyType.Coin));
        }

        // The other players' cars get name tags and map markers; a player who leaves takes them along.
        [Fact]
        public void FreeRoamOnlineTagsTheOtherPlayersCars()
        {
            StartConnected();
            HostRoom("OnFreeRoamButton", "Lee");
            Tap("GameStatView", "OnStartGame");
            Run(4f);
            Assert.Equal("FreeRoam", Scene);
            Run(3f);
            // Three more seconds for the loading view to close after the scene loads.
            Assert.Null(Shown<LoadingView>());
            var game = Manager.GetManager<FreeRoamGameManager>();
            // The minimap follows our own car.
            Assert.Same(game.myCarController.linkedCar, game.miniMap.m_Target);
            Tap("Remote", "Spawn", "Lee", "NetworkFreeRoamCarController", "1", "-6");
            Run(1f);
            var names = Manager.GetManager<OnlinePlayerNamesManager>();
            // Name tags and network cars are keyed by Photon player ID, not by nickname.
            var lee = PhotonNetwork.playerList.First(p => p.NickName == "Lee").ID;
            Assert.Equal("Lee", names.connectedPlayersNames[lee].GetComponent<TMPro.TMP_Text>().text);
            // Two network cars for the two players in the room.
            Assert.Equal(2, game.NetworkCars.Count);
            // The map marker is added as a cloned child of the remote car.
            Assert.NotNull(game.NetworkCars[lee].transform.Find("Vehicle Map Marker(Clone)"));
            Tap("Remote", "Leave", "Lee");
            Run(1f);
            // Leaving removes the player's name tag entry.
            Assert.Empty(names.connectedPlayersNames);
        }

        // A player already in the room gets the other's car before its spawn message: its engine sound starts once it is made.
        [Fact]
        public void AnotherPlayersCarThatArrivesBeforeItsSpawnStartsItsEngine()
        {
            StartConnected();
            HostRoom("OnFreeRoamButton", "Lee");
            Tap("GameStatView", "OnStartGame");
            Run(7f);
            var lee = PhotonNetwork.playerList.First(p => p.NickName == "Lee");
            // The car is created directly, not through Remote's Spawn, so the object exists before
            // its SpawnNetworkCar RPC is delivered.
            var car = Photon.Hosting.PhotonHost.InstantiateRemote(lee, "NetworkFreeRoamCarController", new Vector3(-6, 0, 0), Quaternion.identity);
            car.GetComponent<FenteRel.CSD.Network.NetworkCarController>().linkedCar = null;   // unset in the prefab (the stand-in fills it)
            Run(0.5f);
            // The RPC arrives half a second later; the engine event must start at this point, not
            // when the object was created.
            Photon.Hosting.PhotonHost.DeliverRpc(car.GetComponent<PhotonView>(), "SpawnNetworkCar", lee, 1);
            Run(0.5f);
            // Passes only if an instance of the V6 engine event is actually playing.
            Assert.Contains(FMODUnity.Hosting.FmodRecord.Instances, i => i.Path == "event:/Vehicles/Engine V6" && i.Playing);
        }

        // The character spawns with the camera on it, shoots (the weapon's effects play), gets into the parked car and
        // out again.
        [Fact]
        public void CharacterSpawnsShootsAndDrivesTheParkedCar()
        {
            StartConnected();
            HostRoom("OnFreeRoamButton");
            Tap("GameStatView", "OnStartGame");
            Run(4f);
            // Single fails unless exactly one character exists, ours, in a room with no other
            // players.
            var character = Object.FindObjectsOfType<NetworkCharacter>().Single();
            Assert.True(character.GetComponent<PhotonView>().isMine);
            Assert.Same(character.gameObject, Object.FindObjectOfType<Opsive.ThirdPersonController.CameraController>().Character);

            // The muzzle flash playing is the visible sign that the shot went through the weapon.
            var flash = character.transform.Find("Weapon/Muzzle Flash").GetComponent<ParticleSystem>();
            Assert.False(flash.isPlaying);
            // Input is pressed through the host's command line by button name.
            Host.Commands.Run("press Fire1");
            Run(0.1f);
            Assert.True(flash.isPlaying);

            var car = GameObject.Find("Parked Car").GetComponent<VehiclePhysics.VPVehicleController>();
            Run(1f);
            // The parked car stays paused while nobody drives it.
            Assert.True(car.paused);
            // The character is placed 3.5 units from the car on z, so the action press finds it.
            character.transform.position = car.transform.position + new Vector3(0, 0, -3.5f);
            Run(0.5f);
            Host.Commands.Run("press Action");
            Run(0.5f);
            // Getting in parents the character to the car and unpauses the car; pressing Action
            // again gets out, unparenting the character and pausing the car.
            Assert.Same(car.transform, character.transform.parent);
            Assert.False(car.paused);
            Host.Commands.Run("press Action");
            Run(0.5f);
            Assert.Null(character.transform.parent);
            Assert.True(car.paused);
        }
    }
}
