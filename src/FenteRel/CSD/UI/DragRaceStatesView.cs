/*
 * Runs the drag-race results screen: it decides the winner from the two players' race states,
 * plays a timed reveal of both cars and their stats, then lists and credits the race rewards.
 * SetMyState and SetOpponentState can arrive in either order; each builds its own side's
 * DragRaceStatePlayerUI, creates the other side only if it is still missing, and sets isWinner on
 * both while keeping DataManager.DragRaceWinCount in step. Show starts WinnerRectAnimator, which
 * types names and stats with TextFillerAnimation and then starts RewardAnimator; that calls
 * CalculateReward, spawns one item per entry and adds the coin and key totals to the player's
 * currencies. Hide plays every tween out and clears the spawned items once winnerRect has slid
 * back. The bonus button hooks ad events that add extra coins on success and unhook themselves on
 * any outcome for that ad purpose.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using com.FenteRel.DOTweenExtension;
using DG.Tweening;
using I2.Loc;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using FenteRel.CSD.Data;
using FenteRel.CSD.UI;
using FenteRel.VPExtensions;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Both state objects live across calls, so a late result from either side can change the
    /// winner after the screen is already showing.
    /// </summary>
    public class DragRaceStatesView : View
    {
        /// <summary>
        /// Filled lazily by the DragRaceGameManager property.
        /// </summary>
        private DragRaceGameManager m_DragRaceGameManager;
        #region New Animations designs
        [FoldoutGroup("Reward Text")]
        public TMPro.TMP_Text racePriceText;
        [FoldoutGroup("Reward Text")]
        public TMPro.TMP_Text startPerfectBonusText;
        [FoldoutGroup("Reward Text")]
        public TMPro.TMP_Text perfectShiftText;
        [FoldoutGroup("Reward Text")]
        public TMPro.TMP_Text goodShiftText;
        [FoldoutGroup("Reward Text")]
        public TMPro.TMP_Text lateShiftText;
        [FoldoutGroup("Reward Text")]
        public TMPro.TMP_Text earlyShiftText;
        [FoldoutGroup("Reward Text")]
        public TMPro.TMP_Text timeBonusText;
        [FoldoutGroup("Reward Text")]
        public TMPro.TMP_Text totalRewardText;

        [FoldoutGroup("Player detail")]
        public Image playerCarIcon;


        [FoldoutGroup("Rival detail")]
        public Image rivalCarIcon;

        [FoldoutGroup("Player detail")]
        public TMPro.TMP_Text playerNameText;
        [FoldoutGroup("Rival detail")]
        public TMPro.TMP_Text rivalNameText;
        [FoldoutGroup("Player detail")]
        public TMPro.TMP_Text playerRaceTimeText;
        [FoldoutGroup("Rival detail")]
        public TMPro.TMP_Text rivalRaceTimeText;
        [FoldoutGroup("Player detail")]
        public TMPro.TMP_Text localFinishSpeedText;
        [FoldoutGroup("Rival detail")]
        public TMPro.TMP_Text rivalFinishSpeedText;
        [FoldoutGroup("Player detail")]
        public TMPro.TMP_Text localTimeTakenTo60SpeedText;
        [FoldoutGroup("Rival detail")]
        public TMPro.TMP_Text rivalTimeTakenTo60SpeedText;

        [FoldoutGroup("Player detail")]
        public TMPro.TMP_Text localTimeTakenTo100SpeedText;
        [FoldoutGroup("Rival detail")]
        public TMPro.TMP_Text rivalTimeTakenTo100SpeedText;

        [FoldoutGroup("State Animation Properties")]
        public RectTransform winnerRect;
        [FoldoutGroup("State Animation Properties")]
        public UITweenOdin opponentCarTween;
        [FoldoutGroup("State Animation Properties")]
        public UITweenOdin playerCarTween;


        [FoldoutGroup("State Animation Properties")]
        public UITweenOdin timeRectTween, topSpeedTween, timeTO60Tween, timeTO100Tween;

        [FoldoutGroup("State Animation Properties")]
        public ParticleSystem playerWinBackParticles;
        [FoldoutGroup("State Animation Properties")]
        public ParticleSystem rivalWinBackParticles;

        [FoldoutGroup("State Animation Properties")]
        public UITweenOdin playerWinTitleTween;

        [FoldoutGroup("State Animation Properties")]
        public UITweenOdin rivalWinTitleTween;


        [FoldoutGroup("Reward Animation Properties")]
        public UITweenOdin rewardMainRectTween;
        /// <summary>
        /// CalculateReward writes straight into the RacePrize, PerfectStart, PerfectShift,
        /// GoodShift, LateShift, EarlyShift, TimeBonus and Key entries, so each of these must be
        /// present. Reward items are shown in the order the dictionary hands back its values.
        /// </summary>
        [FoldoutGroup("Reward Configs")]
        public Dictionary<RewardType, RaceRewardData> rewardConfigs;
        [FoldoutGroup("Reward Animation Properties")]
        public GameObject rewardPrefab;
        [FoldoutGroup("Reward Animation Properties")]
        public RectTransform rewardItemContainer;
        [FoldoutGroup("Reward Animation Properties")]
        public UITweenOdin totalCoinsTween;
        [FoldoutGroup("Reward Animation Properties")]
        public UITweenOdin totalKeysTween;
        [FoldoutGroup("Reward Animation Properties")]
        public TMPro.TMP_Text totalCoins;
        [FoldoutGroup("Reward Animation Properties")]
        public TMPro.TMP_Text totalKeys;
        [FoldoutGroup("Reward Animation Properties")]
        public ScrollRect rewardScrollRect;

        [FoldoutGroup("General Properties")]
        public UITweenOdin tapRectView;
        [FoldoutGroup("General Properties")]
        public UITweenOdin bonusRewardView;
        #endregion

        /// <summary>
        /// SetMyState and SetOpponentState test these for null to tell whether the other side's
        /// result has already arrived.
        /// </summary>
        private DragRaceStatePlayerUI playerState;
        private DragRaceStatePlayerUI rivalState;
        public DragRaceGameManager DragRaceGameManager
        {
            get
            {
                // The manager is looked up again whenever the cached reference tests false, so the
                // first read after a missing manager retries the lookup.
                if (!m_DragRaceGameManager)
                {
                    m_DragRaceGameManager = Manager.GetManager<DragRaceGameManager>();
                }
                return m_DragRaceGameManager;
            }
        }
        /// <summary>
        /// Shows an interstitial tagged "Drag_Race_Complete", then leaves the Photon room and
        /// returns to the garage.
        /// </summary>
        public void OnBack()
        {
            AdManager.ShowInterstitial("Drag_Race_Complete");
            PhotonNetwork.LeaveRoom();
            Manager.GetManager<SceneManager>().LoadGarageScene();

        }

        /// <summary>
        /// Same exit as OnBack but without the interstitial.
        /// </summary>
        private void LoadGarageScene()
        {
            PhotonNetwork.LeaveRoom();
            Manager.GetManager<SceneManager>().LoadGarageScene();


        }

        /// <summary>
        /// The player loses only if the opponent crossed the line with a strictly shorter elapsed
        /// time (raceEndTime minus raceStartTime). A tie, or an opponent who never finished, counts
        /// as a player win.
        /// </summary>
        public void SetMyState(DragRacePlayerState myState, DragRacePlayerState opponentState)
        {
            playerState = new DragRaceStatePlayerUI(myState);
            playerCarIcon.sprite = Manager.GetManager<DragRaceGameManager>().myCarController.LinkedCarConfigController.PreviewSprite;
            rivalCarIcon.sprite = Manager.GetManager<DragRaceGameManager>().opponentCarController.LinkedCarConfigController.PreviewSprite;
            // A rival state already built by SetOpponentState is kept, so this call does not
            // overwrite the opponent's own result.
            if (rivalState == null)
            {
                rivalState = new DragRaceStatePlayerUI(opponentState);
            }

            // Example: opponent 10.2s, player 10.5s, opponent finished, so the rival wins; at
            // 10.5s each the player wins.
            if (opponentState.crossedFinishLine && (opponentState.raceEndTime - opponentState.raceStartTime) < (myState.raceEndTime - myState.raceStartTime))
            {
                playerState.isWinner = false;
                rivalState.isWinner = true;
            }
            else
            {
                // Only SetMyState adds a win; SetOpponentState can take it back if its later
                // result reverses the decision.
                DataManager.DragRaceWinCount = DataManager.DragRaceWinCount + 1;
                playerState.isWinner = true;
                rivalState.isWinner = false;
            }
        }

        /// <summary>
        /// The player wins only if they crossed the line and the opponent's elapsed time is equal
        /// or longer, so ties favour the player as in SetMyState. A player who never finished
        /// always loses here.
        /// </summary>
        public void SetOpponentState(DragRacePlayerState opponentState, DragRacePlayerState myState)
        {
            rivalState = new DragRaceStatePlayerUI(opponentState);
            if (playerState == null)
            {
                playerState = new DragRaceStatePlayerUI(myState);
            }


            // Example: player finished in 10.2s, opponent 10.5s, so the player wins; if the player
            // has not crossed the line the rival wins whatever the times.
            if (myState.crossedFinishLine && (opponentState.raceEndTime - opponentState.raceStartTime) >= (myState.raceEndTime - myState.raceStartTime))
            {
                playerState.isWinner = true;
                rivalState.isWinner = false;
            }
            else
            {
                // A win SetMyState already counted, before this late state, is taken back.
                if (playerState.isWinner)
                {
                    DataManager.DragRaceWinCount = DataManager.DragRaceWinCount - 1;
                }
                playerState.isWinner = false;
                rivalState.isWinner = true;
            }
            if (playerState != null)
            {
                if (playerState.isWinner)
                {
                    // A visible time row means WinnerRectAnimator has already typed the old rival
                    // stats, so the new ones are typed over them.
                    if (timeRectTween.canvasGroup.alpha > 0)
                    {
                        StartCoroutine("RivalDataFillAfterComplete");
                    }
                }
            }
        }



        public override void Show(bool isOptionalTween = false)
        {
            // The base show runs first so the view is active before coroutines start on it.
            base.Show(isOptionalTween);
            AnimateWindow();

            GlobalUIManager.GetView<TopBar>().Show(this);
        }

        public override void Hide(bool isOptionalTween = false)
        {
            // Tweens are played out after the base hide so the view's stat and reward parts are
            // ready for the next Show.
            base.Hide(isOptionalTween);
            ResetTweens();
            GlobalUIManager.HideView<TopBar>();
        }

        private void ClearRewardElements()
        {
            // Unity's Destroy takes effect at the end of the frame, so childCount stays the same
            // during the loop and every index remains valid.
            for (int i = 0; i < rewardItemContainer.childCount; i++)
            {
                Destroy(rewardItemContainer.GetChild(i).gameObject);
            }
        }

        private void AnimateWindow()
        {

            StartCoroutine("WinnerRectAnimator");


        }
        /// <summary>
        /// Writes each entry's totalReward for this race and returns a new list holding the
        /// dictionary's own entries. Late and early shift counts give negative values, which lower
        /// the coin total in RewardAnimator. The key reward uses a win count that already includes
        /// this race's win, because SetMyState adds it first.
        /// </summary>
        private List<RaceRewardData> CalculateReward()
        {
            DragRaceGameManager drManager = Manager.GetManager<DragRaceGameManager>();
            DragRaceRewardConfig rewardConfInManager = drManager.rewardConfig;
            if (playerState.isWinner)
            {
                rewardConfigs[RewardType.RacePrize].totalReward = rewardConfInManager.basePrice;
            }
            else
            {
                // A loss pays no prize, whatever the entry held before.
                rewardConfigs[RewardType.RacePrize].totalReward = 0;
            }
            // Key 1 of shiftStates holds the start result, so the perfect-start count is 0 or 1.
            int statesCount = drManager.shiftStates[1] == VPVehicleSpecification.GearShiftType.Perfect ? 1 : 0;
            rewardConfigs[RewardType.PerfectStart].totalReward = rewardConfInManager.GetRewardValue(statesCount, rewardConfInManager.startPerfectPercentages);
            statesCount = GetCountOfGearStates(drManager, VPVehicleSpecification.GearShiftType.Perfect);
            rewardConfigs[RewardType.PerfectShift].totalReward = rewardConfInManager.GetRewardValue(statesCount, rewardConfInManager.perfectShiftPercentages);
            statesCount = GetCountOfGearStates(drManager, VPVehicleSpecification.GearShiftType.Good);
            rewardConfigs[RewardType.GoodShift].totalReward = rewardConfInManager.GetRewardValue(statesCount, rewardConfInManager.goodShiftPercentages);
            statesCount = GetCountOfGearStates(drManager, VPVehicleSpecification.GearShiftType.Late);
            // The sign is flipped so this entry acts as a penalty.
            rewardConfigs[RewardType.LateShift].totalReward = -rewardConfInManager.GetRewardValue(statesCount, rewardConfInManager.lateShiftPercentages);
            statesCount = GetCountOfGearStates(drManager, VPVehicleSpecification.GearShiftType.Early);
            rewardConfigs[RewardType.EarlyShift].totalReward = -rewardConfInManager.GetRewardValue(statesCount, rewardConfInManager.earlyShiftPercentages);
            // Elapsed time comes from the manager's myState, not from playerState.
            rewardConfigs[RewardType.TimeBonus].totalReward = rewardConfInManager.GetTimeReward(drManager.myState.raceEndTime - drManager.myState.raceStartTime);
            if (playerState.isWinner)
            {
                rewardConfigs[RewardType.Key].totalReward = rewardConfInManager.GetKeyRewrad(DataManager.DragRaceWinCount);
            }
            else
            {
                // Keys, like the race prize, are paid only on a win.
                rewardConfigs[RewardType.Key].totalReward = 0;
            }
            return new List<RaceRewardData>(rewardConfigs.Values);
        }

        /// <summary>
        /// Only entries with a key above 1 are counted, which leaves out the start result in key 1.
        /// Example: {1:Perfect, 2:Perfect, 3:Good, 4:Perfect} gives 2 for Perfect and 1 for Good.
        /// </summary>
        private int GetCountOfGearStates(DragRaceGameManager drGameManager, VPVehicleSpecification.GearShiftType shiftType)
        {
            int count = 0;
            foreach (var kV in drGameManager.shiftStates)
            {
                if (kV.Key > 1)
                {
                    if (kV.Value == shiftType)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        private void ResetTweens()
        {
            opponentCarTween.PlayTweenOut();
            playerCarTween.PlayTweenOut();
            rivalWinTitleTween.PlayTweenOut();
            playerWinTitleTween.PlayTweenOut();
            timeRectTween.PlayTweenOut();
            topSpeedTween.PlayTweenOut();
            timeTO60Tween.PlayTweenOut();
            timeTO100Tween.PlayTweenOut();
            rewardMainRectTween.PlayTweenOut();
            // Reward items are destroyed only when the 0.5s slide back to x = 0 finishes, so they
            // stay on screen while the panel moves.
            winnerRect.DOLocalMoveX(0, .5f).SetEase(Ease.OutExpo).OnComplete(ClearRewardElements);
            tapRectView.PlayTweenOut();
        }

        /// <summary>
        /// Re-types only the rival fields whose text differs from the new rival state, so unchanged
        /// values do not flicker. Each field starts 0.05s after the one before it, in real time.
        /// </summary>
        private IEnumerator RivalDataFillAfterComplete()
        {
            yield return new WaitForSecondsRealtime(.05f);
            if (!rivalRaceTimeText.text.Equals(rivalState.RaceTimeString))
            {
                StartCoroutine(TextFillerAnimation(rivalRaceTimeText, rivalState.RaceTimeString));
            }
            yield return new WaitForSecondsRealtime(.05f);
            if (!rivalFinishSpeedText.text.Equals(rivalState.TopSpeedString))
            {
                StartCoroutine(TextFillerAnimation(rivalFinishSpeedText, rivalState.TopSpeedString));
            }
            yield return new WaitForSecondsRealtime(.05f);
            if (!rivalTimeTakenTo60SpeedText.text.Equals(rivalState.Time60String))
            {
                StartCoroutine(TextFillerAnimation(rivalTimeTakenTo60SpeedText, rivalState.Time60String));
            }
            yield return new WaitForSecondsRealtime(.05f);
            if (!rivalTimeTakenTo100SpeedText.text.Equals(rivalState.Time100String))
            {
                StartCoroutine(TextFillerAnimation(rivalTimeTakenTo100SpeedText, rivalState.Time100String));
            }
        }

        /// <summary>
        /// After 1s it pops the loser's card first at 420x172, then the winner's card at 420x286.
        /// Each pop tilts and pushes winnerRect on Z and then eases back. The name, time,
        /// top-speed, 0-60 and 0-100 rows follow 0.1s apart. About 3.85s of real-time waits pass
        /// before RewardAnimator starts.
        /// </summary>
        private IEnumerator WinnerRectAnimator()
        {
            yield return new WaitForSecondsRealtime(1f);
            if (playerState.isWinner)
            {
                opponentCarTween.PlayTweenIn();
                opponentCarTween.rectTrans.sizeDelta = new Vector2(420, 172);
                // This rotation runs from 0.1s to 0.25s; the reset tweens below start at 0.25s,
                // when it ends.
                winnerRect.DORotate(new Vector3(5, -2.5f, 0), .15f).SetDelay(.1f).SetEase(Ease.OutExpo);
            }
            else
            {
                playerCarTween.PlayTweenIn();
                playerCarTween.rectTrans.sizeDelta = new Vector2(420, 172);
                winnerRect.DORotate(new Vector3(5, 2.5f, 0), .15f).SetDelay(.1f).SetEase(Ease.OutExpo);
            }
            winnerRect.DOLocalMoveZ(10, .2f).SetDelay(.1f).SetEase(Ease.OutExpo);
            winnerRect.DORotate(new Vector3(0, 0), .15f).SetDelay(.25f).SetEase(Ease.OutExpo);
            winnerRect.DOLocalMoveZ(0, .15f).SetDelay(.25f).SetEase(Ease.OutExpo);

            yield return new WaitForSecondsRealtime(.15f);
            if (!playerState.isWinner)
            {
                opponentCarTween.PlayTweenIn();
                // The second card gets the taller height, so the winner's card ends larger.
                opponentCarTween.rectTrans.sizeDelta = new Vector2(420, 286);
                winnerRect.DORotate(new Vector3(8, -15f, 0), .15f).SetDelay(.1f).SetEase(Ease.OutExpo);
            }
            else
            {
                playerCarTween.PlayTweenIn();
                playerCarTween.rectTrans.sizeDelta = new Vector2(420, 286);
                winnerRect.DORotate(new Vector3(8, 5, 0), .15f).SetDelay(.1f).SetEase(Ease.OutExpo);
            }

            winnerRect.DOLocalMoveZ(30, .15f).SetDelay(.1f).SetEase(Ease.OutExpo);
            winnerRect.DORotate(new Vector3(0, 0), .35f).SetDelay(.25f).SetEase(Ease.OutExpo);
            winnerRect.DOLocalMoveZ(0, .35f).SetDelay(.25f).SetEase(Ease.OutExpo);
            yield return new WaitForSecondsRealtime(.1f);
            if (playerState.isWinner)
            {
                playerWinBackParticles.gameObject.SetActive(true);
            }
            else
            {
                rivalWinBackParticles.gameObject.SetActive(true);
            }
            yield return new WaitForSecondsRealtime(.1f);
            // rivalState.isWinner is always the opposite of playerState.isWinner, so this picks
            // the same title the player's flag would.
            if (rivalState.isWinner)
            {
                rivalWinTitleTween.PlayTweenIn();
            }
            else
            {
                playerWinTitleTween.PlayTweenIn();
            }
            // Names pass through ApplyRTLfix before typing so right-to-left names display in the
            // right order.
            StartCoroutine(TextFillerAnimation(playerNameText, LocalizationManager.ApplyRTLfix( playerState.playerName)));
            StartCoroutine(TextFillerAnimation(rivalNameText, LocalizationManager.ApplyRTLfix(rivalState.playerName)));

            timeRectTween.PlayTweenIn();
            yield return new WaitForSecondsRealtime(.1f);
            StartCoroutine(TextFillerAnimation(playerRaceTimeText, playerState.RaceTimeString));
            StartCoroutine(TextFillerAnimation(rivalRaceTimeText, rivalState.RaceTimeString));

            topSpeedTween.PlayTweenIn();
            yield return new WaitForSecondsRealtime(.1f);
            StartCoroutine(TextFillerAnimation(localFinishSpeedText, playerState.TopSpeedString));
            StartCoroutine(TextFillerAnimation(rivalFinishSpeedText, rivalState.TopSpeedString));

            timeTO60Tween.PlayTweenIn();
            yield return new WaitForSecondsRealtime(.1f);
            StartCoroutine(TextFillerAnimation(localTimeTakenTo60SpeedText, playerState.Time60String));
            StartCoroutine(TextFillerAnimation(rivalTimeTakenTo60SpeedText, rivalState.Time60String));

            timeTO100Tween.PlayTweenIn();
            yield return new WaitForSecondsRealtime(.1f);
            StartCoroutine(TextFillerAnimation(localTimeTakenTo100SpeedText, playerState.Time100String));
            StartCoroutine(TextFillerAnimation(rivalTimeTakenTo100SpeedText, rivalState.Time100String));
            yield return new WaitForSecondsRealtime(2f);
            // Slides the results panel left by half its width plus 10; for an 800-wide rect the
            // target x is -410.
            winnerRect.DOLocalMoveX(-(winnerRect.rect.width / 2 + 10), .5f).SetEase(Ease.InExpo);
            yield return new WaitForSecondsRealtime(.1f);
            StartCoroutine("RewardAnimator");
        }



        /// <summary>
        /// Each reward item is spawned, given a Z bounce and followed by 0.65s before its amount
        /// joins the running total. Coins and keys are credited only once, after the loop. Entries
        /// in any other currency are shown but not totalled.
        /// </summary>
        private IEnumerator RewardAnimator()
        {
            rewardMainRectTween.PlayTweenIn();
            yield return new WaitForSecondsRealtime(.1f);
            List<RaceRewardData> rewards = CalculateReward();
            int totalRewards = rewards.Count;
            int totalCoinsReward = 0;
            int totalKeysReward = 0;
            // "-" stands in until the first coin or key item adds its amount.
            totalCoins.text = "-";
            totalKeys.text = "-";
            for (int i = 0; i < totalRewards; i++)
            {
                RaceRewardItem rewardItem = Instantiate(rewardPrefab, rewardItemContainer).GetComponent<RaceRewardItem>();
                rewardItem.transform.localScale = Vector3.one;
                rewardItem.Init(rewards[i]);
                rewardItem.Show();
                rewardMainRectTween.rectTrans.DOLocalMoveZ(10, .2f).SetDelay(.2f).SetEase(Ease.InExpo);
                rewardMainRectTween.rectTrans.DOLocalMoveZ(0, .15f).SetDelay(.4f).SetEase(Ease.OutExpo);
                // Waiting to the end of the frame lets the layout take in the new item before the
                // scroll moves.
                yield return new WaitForEndOfFrame();
                // Normalized position (0, 0) is the bottom-left of the scroll content.
                rewardScrollRect.normalizedPosition = new Vector2(0, 0);
                yield return new WaitForSecondsRealtime(.65f);
                if (rewards[i].currencyType == CurrencyType.Coin)
                {
                    totalCoinsReward += rewards[i].totalReward;
                    // The clamp applies to the running total, so a penalty cannot push it below
                    // zero. Example: 500 then -600 then 200 shows 0 and then 200, not 100.
                    totalCoinsReward = Mathf.Clamp(totalCoinsReward, 0, int.MaxValue);
                    totalCoins.text = totalCoinsReward.ToString();
                    totalCoinsTween.PlayTweenIn();
                }
                else if (rewards[i].currencyType == CurrencyType.Key)
                {
                    totalKeysReward += rewards[i].totalReward;
                    totalKeysReward = Mathf.Clamp(totalKeysReward, 0, int.MaxValue);
                    totalKeys.text = totalKeysReward.ToString();
                    totalKeysTween.PlayTweenIn();
                }
            }
            // The amounts credited are the clamped totals shown on screen.
            View.DataManager.currencies.AddCurrency(CurrencyType.Coin, totalCoinsReward);
            View.DataManager.currencies.AddCurrency(CurrencyType.Key, totalKeysReward);
            tapRectView.PlayTweenIn();
            bonusRewardView.PlayTweenIn();
        }

        /// <summary>
        /// Clears the text, then appends one character at a time with a short Z pop and two
        /// fixed-update waits per visible character. Characters from '&lt;' through '&gt;' are
        /// appended with no wait, so a rich-text tag appears in a single step. An empty string
        /// leaves the text empty.
        /// </summary>
        private IEnumerator TextFillerAnimation(TMPro.TMP_Text targetText, string finishString)
        {
            char[] totalToWrite = finishString.ToCharArray();
            targetText.text = string.Empty;
            bool isBreak = false;
            for (int i = 0; i < totalToWrite.Length; i++)
            {
                targetText.text += totalToWrite[i];
                if (totalToWrite[i].Equals('<'))
                {
                    isBreak = true;
                }
                // The '>' itself takes this branch, so the tag's closing character adds no wait.
                if (totalToWrite[i].Equals('>'))
                {
                    isBreak = false;
                }
                else if (!isBreak)
                {
                    targetText.rectTransform.DOLocalMoveZ(10, Time.fixedDeltaTime).SetEase(Ease.InCubic);
                    yield return new WaitForFixedUpdate();
                    targetText.rectTransform.DOLocalMoveZ(0, Time.fixedDeltaTime).SetEase(Ease.OutCubic);
                    yield return new WaitForFixedUpdate();
                }
            }
        }

        /// <summary>
        /// Handlers are added before the ad is requested so that none of its outcomes is missed.
        /// The bonus button is hidden so it cannot be pressed again while the ad runs.
        /// </summary>
        public void OnBonusReward()
        {
            AdManager.onAdShowSuccessfully += AdManager_onAdShowSuccessfully;
            AdManager.onFailedToShowAd += AdManager_onFailedToShowAd;
            AdManager.onNoAdAvailable += AdManager_onNoAdAvailable;
            View.AdManager.ShowVideo("Bonus_VideoAd_Reward", false);
            bonusRewardView.PlayTweenOut();
        }

        /// <summary>
        /// Each handler calls this when its ad purpose matches, so the handlers are removed after
        /// the first outcome of this ad.
        /// </summary>
        public void DeRegisterEvenets()
        {
            AdManager.onAdShowSuccessfully -= AdManager_onAdShowSuccessfully;
            AdManager.onFailedToShowAd -= AdManager_onFailedToShowAd;
            AdManager.onNoAdAvailable -= AdManager_onNoAdAvailable;
        }

        /// <summary>
        /// Events for other ad purposes are ignored, and the handlers stay subscribed.
        /// </summary>
        private void AdManager_onNoAdAvailable(string adPurpose)
        {
            if(adPurpose.Equals("Bonus_VideoAd_Reward"))
            {
                DeRegisterEvenets();
                GlobalUIManager.GetView<MessageView>().Show("No Video Ad Available", "WATCH AD FAILED");
            }
        }

        /// <summary>
        /// Shows the same message as the no-ad case.
        /// </summary>
        private void AdManager_onFailedToShowAd(string adPurpose)
        {
            if (adPurpose.Equals("Bonus_VideoAd_Reward"))
            {
                DeRegisterEvenets();
                GlobalUIManager.GetView<MessageView>().Show("No Video Ad Available", "WATCH AD FAILED");
            }
        }

        private void AdManager_onAdShowSuccessfully(AdType adType, AdProvider adProvider, string adPurpose)
        {
            if (adPurpose.Equals("Bonus_VideoAd_Reward"))
            {
                // The bonus is a random fraction between the x and y percentages of the race base
                // price, truncated by the cast. Example: a range of (10, 30) with a basePrice of
                // 1000 gives a value from 100 to 300.
                long bonusReward = (long)(Random.Range(Manager.RemoteSettingsManager.bonusRewardPercentageRange.x / 100f,Manager.RemoteSettingsManager.bonusRewardPercentageRange.y/100f) *DragRaceGameManager.rewardConfig.basePrice);
                View.DataManager.currencies.AddCurrency(CurrencyType.Coin, bonusReward);
                DeRegisterEvenets();
                // The shown coin total is updated by parsing its current text and adding the
                // bonus.
                totalCoins.text = (long.Parse(totalCoins.text)+ bonusReward).ToString();

                totalCoinsTween.PlayTweenIn();
            }
        }

    }

}
