// The garage scene, as its scene file sets it up: the floor and camera, the car presenter with its spawn points,
// drive-in replay and sprites, the garage audio, music and vehicle input managers, and the garage UI with its views.
// Only the references a scene would set that the placeholder rule leaves empty are set here: project components,
// lists of elements, element templates, data from Resources, and the UnityEvents the elements raise.
using System;
using System.Collections.Generic;
using System.Linq;
using com.FenteRel.DOTweenExtension;
using FenteRel.CSD;
using FenteRel.CSD.Data;
using FenteRel.CSD.UI;
using FenteRel.CSD.Utility;
using FenteRel.Rewards;
using FenteRel.ScriptableFramework.Sound;
using FenteRel.ScriptableFramework.Variables;
using FenteRel.Utility;
using FenteRel.VPExtensions;
using I2.Loc;
using NiobiumStudios;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using VehiclePhysics;
using static Host.Build;

namespace Host
{
    public static class Garage
    {
        /// <summary>
        /// The floor and camera come first, then the root managers, then the UI.
        /// VehicleInputManager takes its mobile and PC inputs from components on the input view, so
        /// that view is made before it. Views start hidden unless passed true; only MainView, the
        /// daily reward view and the blur helper start shown.
        /// </summary>
        public static void Build()
        {
            var scene = Make<Transform>(null, "Garage");
            // The floor the cars (and the dummy the drive-in follows) stand on.
            Make<MeshCollider>(scene, "Floor").sharedMesh = new Mesh { bounds = new Bounds(new Vector3(0, -0.5f, 0), new Vector3(80, 1, 80)) };
            Make<Camera>(scene, "Garage Camera").With<SuperBlur.SuperBlurCustomized>();

            // The car manager is a root object of its own, as are the audio, music and input
            // managers below.
            var cars = Make<GarageCarManager>(null);
            cars.carSpawnPoint = Make<Transform>(cars.transform, "Car Spawn Point");
            cars.dummyCarSpawnPoint = Make<Transform>(cars.transform, "Dummy Car Spawn Point");
            // The dummy spawn point is placed 30 units along x, away from the car spawn point.
            cars.dummyCarSpawnPoint.position = new Vector3(30, 0, 0);
            // The car variable is created fresh at runtime rather than loaded from Resources.
            cars.carVariable = ScriptableObject.CreateInstance<GameObjectVariableRuntime>();
            cars.commonSpriteContainer = Resources.Load<CommonSpriteContainer>("CommonSpriteContainer");
            cars.carInReplayAsset = Resources.Load<VPReplayAsset>("Garage/Car In Replay");

            var audio = Make<GarageAudioManager>(null);
            audio.garageMusic = Resources.Load<FmodSoundEvent>("Sound/GarageMusic");
            // Every upgrade sound loads from Sound/ plus its name through the Sound helper.
            audio.engineInstallSound = Sound("EngineInstall");
            audio.engineUpgradeSound = Sound("EngineUpgrade");
            audio.transmissionUpgradeSound = Sound("TransmissionUpgrade");
            audio.turboUpgradeSound = Sound("TurboUpgrade");
            audio.intakeUpgradeSound = Sound("IntakeUpgrade");
            audio.paintUpgradeSound = Sound("PaintUpgrade");
            audio.upgradeSelectionSoundSequence = Sound("UpgradeSelection");
            var music = Make<MusicPlayerManager>(null);
            // The music player plays through an AudioSource added to its own object.
            music.playerAudioSource = music.With<AudioSource>();

            var ui = Make<GarageUIManager>(null, "GarageUI");
            ui.With<Canvas>();
            var inputView = View<VehicleInputView>(ui);
            inputView.throttleTween = Tween(inputView, "Throttle");
            inputView.gearUpShifterTween = Tween(inputView, "Gear Up");
            inputView.gearDownShifterTween = Tween(inputView, "Gear Down");
            var input = Make<VehicleInputManager>(null);
            // Both input components sit on the input view itself. MobileControls fills the mobile
            // one with tweens made under that same view.
            input.mobileInput = inputView.With<MobileInput>(m => MobileControls(m, inputView));
            input.pcInput = inputView.With<PCInput>(p =>
            {
                // The PC input gets only its running and stopped groups, under names kept apart
                // from the mobile ones.
                p.runningCarComponents = Make<UITweenGroupOdin>(inputView.transform, "PC Running Car");
                p.stopCarComponents = Make<UITweenGroupOdin>(inputView.transform, "PC Stopped Car");
            });

            View<MainView>(ui, true);
            CarSelection(ui);
            var paint = View<CarPaintView>(ui);
            // The colour, material and preset subviews are nested under the paint view rather than
            // the UI root.
            paint.colorSettingsView = View<ColorSettingsView>(paint);
            paint.colorSettingsView.hueColorPicker = Make<HueColorPicker>(paint.colorSettingsView.transform);
            paint.colorSettingsView.hueColorPicker.colorPaletteRect = Palette(paint.colorSettingsView.hueColorPicker, "Hue Palette");
            paint.materialSettingsView = View<MaterialSettingsView>(paint);
            paint.presetColorSettingsView = View<PresetColorSettingsView>(paint);
            // Nine preset colour swatches, named Preset Color 0 to Preset Color 8.
            paint.presetColorSettingsView.presetColorImageList = Many<Image>(paint.presetColorSettingsView, "Preset Color", 9);
            var palette = Make<ColorPalette>(paint.presetColorSettingsView.transform);
            palette.colorPaletteRect = Palette(palette, "Color Palette");
            View<PerformanceUpgradeListView>(ui);
            PerformanceUpgrade(ui);
            View<UpgradeSelectionView>(ui);
            // The daily reward view is returned so the chest view can hook into its day items,
            // which is why DailyReward must run before DailyRewardChest.
            var daily = DailyReward(ui);
            DailyRewardChest(ui, daily);
            GameSettings(ui);
            Controls(ui);
            MusicPlayer(ui);
            View<GameModeSelectionView>(ui);
            var shop = View<ShopView>(ui);
            shop.coinPurchesView = View<CoinPurchesView>(shop);
            shop.keyPurchesView = View<KeyPurchesView>(shop);
            View<CreateGameView>(ui);
            Rooms(ui);
            // On from the start: it runs the blur on itself whenever a view asks for it.
            var blur = View<UIBlurImageHelper>(ui, true);
            blur.With<RawImage>();
            // Only the Bottom mask type has a texture.
            blur.maskTextures = new Dictionary<MaskType, Texture> { { MaskType.Bottom, Resources.Load<Texture>("Sprites/Masks/Bottom") } };
            // Called only after every view and reference above is in place.
            Activate();
        }

        static void CarSelection(GarageUIManager ui)
        {
            var view = Started<CarSelectionView>(ui.transform); // its Start subscribes to the car's load
            // The car element is an inactive template, and the view keeps its GameObject as
            // carElementGO.
            var element = Make<SelectableCarElement>(view.transform, "Car Element", false);
            element.downloadStatusText = Make<TextMeshProUGUI>(element.transform, "Download Status").With<Localize>();
            element.selectableAnimation = Make<SelectableAnimation>(element.transform);
            Make<AspectRatioFitter>(element.transform, "Preview");
            view.carElementGO = element.gameObject;
            view.scrollSnap = Snap(view);
            view.performanceSlider = Make<Slider>(view.transform, "Performance");
            // The performance slider runs from 0 to 100.
            view.performanceSlider.maxValue = 100;
            view.upgradeRectTween = Tween(view, "Upgrade Rect");
            view.unlockRectTween = Tween(view, "Unlock Rect");
            view.backButtonTween = Tween(view, "Back Button");
            view.performanceRectTween = Tween(view, "Performance Rect");
        }

        static void PerformanceUpgrade(GarageUIManager ui)
        {
            var view = View<PerformanceUpgradeView>(ui);
            // The upgrade card is an inactive template, and the view keeps its GameObject as
            // upgradeElementGO.
            var element = Make<SelectablePerformanceUpgradeElement>(view.transform, "Upgrade Element", false);
            element.selectableAnimation = Make<SelectableAnimation>(element.transform);
            view.upgradeElementGO = element.gameObject;
            view.scrollSnap = Snap(view);
            view.scrollSnap.OnSelectionPageChangedEvent.AddListener(view.OnUpgradeSelected); // the card paged to is the one selected
            view.powerSlider = Make<PerformanceUpgradeSliderItem>(view.transform, "Power");
            view.torqueSlider = Make<PerformanceUpgradeSliderItem>(view.transform, "Torque");
            view.performanceSlider = Make<PerformanceUpgradeSliderItem>(view.transform, "Performance");
            view.shiftTimeSlider = Make<PerformanceUpgradeSliderItem>(view.transform, "Shift Time");
            view.speedSlider = Make<PerformanceUpgradeSliderItem>(view.transform, "Speed");
            view.accelerationSlider = Make<PerformanceUpgradeSliderItem>(view.transform, "Acceleration");
            view.transmissionAccelerationSlider = Make<PerformanceUpgradeSliderItem>(view.transform, "Transmission Acceleration");
            view.unlockButtonTween = Tween(view, "Unlock Button");
            view.upgradeButtonTween = Tween(view, "Upgrade Button");
            view.disableUpgradeTween = Tween(view, "Disable Upgrade");
            view.upgradeButton = Make<CustomButton>(view.transform, "Upgrade");
            view.unlockButton = Make<CustomButton>(view.transform, "Unlock");
            // The two buttons call the view's apply and unlock handlers directly.
            view.upgradeButton.onClick.AddListener(view.OnApplyUpgrade);
            view.unlockButton.onClick.AddListener(view.OnUnlockUpgrade);
            view.gearBoxDrawer = Make<GearboxDrawer>(view.transform);
            // Six gear bars and six speed texts, matched by index. The texts are cast to TMP_Text
            // because the field holds the base type.
            view.gearBoxDrawer.gearBars = Many<Image>(view.gearBoxDrawer, "Gear Bar", 6);
            view.gearBoxDrawer.gearSpeedTexts = Many<TextMeshProUGUI>(view.gearBoxDrawer, "Gear Speed", 6).Cast<TMP_Text>().ToList();
        }

        static DailyRewardView DailyReward(GarageUIManager ui)
        {
            // Up when the garage opens: it shows the calendar once the world clock answers.
            var view = View<DailyRewardView>(ui, true);
            // DailyRewards is added to the view and loads its config in the lambda. The day count
            // below reads that config, so this line must come first.
            view.dailyRewards = view.With<DailyRewards>(d => d.dailyRewardData = Resources.Load<DailyRewardConfig>("DailyRewardData"));
            // Days run from 1 to the number of rewards in the config, so a config with 7 rewards
            // gives Day 1 to Day 7.
            view.dailyRewardItems = Enumerable.Range(1, view.dailyRewards.dailyRewardData.rewards.Count).Select(day =>
            {
                var item = Make<DailyRewardItem>(view.transform, "Day " + day);
                item.With<Image>();
                item.day = day;
                // Each item holds its day number and a reference back to the view.
                item.rewardView = view;
                item.rewardText = Localized(item, "Reward");
                item.cliamedRewardLayerTween = Tween(item, "Claimed Layer");
                return item;
            }).ToList();
            // The claim popup is made under the UI root as a view of its own, not under the daily
            // reward view.
            view.claimPopup = View<DailyRewardClaimPopup>(ui);
            view.claimPopup.rewardTextLocalize = Localized(view.claimPopup, "Reward Name");
            view.mainBGTween = Tween(view, "Main BG");
            view.rewardNameText = Localized(view, "Reward Name");
            return view;
        }

        static void DailyRewardChest(GarageUIManager ui, DailyRewardView goBack)
        {
            var view = View<DailyRewardChestView>(ui);
            // The chest reward item is an inactive template that the view keeps as rewardPrefab.
            var item = Make<RewardChestItem>(view.transform, "Reward Item", false);
            item.itemTween = Tween(item, "Item");
            view.rewardPrefab = item.gameObject;
            view.rewardRectParent = Make<RectTransform>(view.transform, "Rewards");
            view.rewardData = Resources.Load<RewardChestData>("RewardChestData");
            view.chestPlayable = Make<PlayableDirector>(view.transform, "Chest Opening");
            // The chest timeline is given a duration of 2 seconds.
            view.chestPlayable.duration = 2;
            view.chestPlayable.stopped += d => view.OnCompleteChestAnimation(); // the timeline's end reveals the rewards
            view.closeButton = Make<CustomButton>(view.transform, "Close");
            // Close only hides the chest view.
            view.closeButton.onClick.AddListener(() => view.Hide());
            view.visualChest = Make<RewardChestMaterialSetter>(view.transform, "Chest");
            view.visualChest.rewardChestMaterials = new Dictionary<ChestType, Material> { { ChestType.Metal, Resources.Load<Material>("Chests/Metal") } };
            view.visualChest.chestRendereres = new[] { Make<MeshRenderer>(view.visualChest.transform, "Chest Mesh") };
            // goBackView points at the daily reward view whose chest day opened this one.
            view.goBackView = goBack;
            // The chest day's claimed tween opens the chest when it ends.
            foreach (var day in goBack.dailyRewardItems.Where(d => goBack.dailyRewards.GetReward(d.day).csdReward.RewardType == FenteRel.Rewards.RewardType.Chest))
            {
                // This replaces the claimed tween's in-tween with a fresh one. Whatever that tween
                // held before is dropped, and completeEvent is set so that onCompleteEvent is
                // raised when it ends.
                day.cliamedRewardLayerTween.inTween = new UITweenDataOdin { completeEvent = true, onCompleteEvent = new UnityEngine.Events.UnityEvent() };
                day.cliamedRewardLayerTween.inTween.onCompleteEvent.AddListener(view.Show);
            }
        }

        static void GameSettings(GarageUIManager ui)
        {
            var view = Started<GameSettingsView>(ui.transform); // its Start applies the saved settings
            // Seven selectable setting rows, named Setting 0 to Setting 6.
            view.selectableObjectList = Many<SelectedObjectHighlighter>(view, "Setting", 7);
            view.settingElementNameText = Localized(view, "Setting Name");
            view.environmentSettingText = Localized(view, "Environment");
            view.textureQualitySettingText = Localized(view, "Texture Quality");
            view.refreshRateSettingText = Localized(view, "Refresh Rate");
            view.languageSettingText = Localized(view, "Language");
            // Each slider mark sits in its own holder, which the view turns on and off.
            view.settingsSliderDetailText = Enumerable.Range(0, 10)
                .Select(i => (TMP_Text)Make<TextMeshProUGUI>(Make<RectTransform>(view.transform, "Slider Mark " + i), "Text")).ToList();
            view.enviromentQualityEffect = Make<EnviromentQualityEffect>(view.transform);
            // The environment, texture and sound effects each get three images, indexed 0 to 2.
            view.enviromentQualityEffect.enviromentQualityImages = Many<Image>(view.enviromentQualityEffect, "Quality", 3).ToArray();
            view.textureQualityEffect = Make<TextureQualityEffect>(view.transform);
            view.textureQualityEffect.textureQualityImages = Many<Image>(view.textureQualityEffect, "Quality", 3).ToArray();
            view.refreshRateEffect = Make<RefreshRateEffect>(view.transform);
            view.languageEffect = Make<LanguageEffect>(view.transform);
            view.soundEffect = Make<SoundEffect>(view.transform);
            view.soundEffect.soundImages = Many<Image>(view.soundEffect, "Sound", 3).ToArray();
            view.nicknameEffect = Make<NicknameEffect>(view.transform);
            view.musicEffect = Make<MusicEffect>(view.transform);
        }

        // Two control layouts, each with the steering, throttle and gear choices it offers; the option elements report
        // a change to the view, as the scene's events do. Every scene with driving controls holds this view under its UI,
        // started at the scene's load: its Start hands the saved controls to VehicleInputManager.
        public static void Controls(UIManager ui)
        {
            // The view is made through Started rather than View.
            var view = Started<ControlsView>(ui.transform);
            var options = Make<ControlsElementOptions>(view.transform, "Options");
            options.tween = Tween(options, "Options");
            options.titleTextLocalize = Localized(options, "Title").GetComponent<Localize>();
            options.steeringElement = Make<SteeringControlOptionsElement>(options.transform, "Steering");
            // Tweens makes one option tween per distinct steering type. The throttle and gear
            // blocks below follow the same pattern with their own enums.
            options.steeringElement.steeringOptions = Tweens<SteerControlType>(options.steeringElement);
            options.steeringElement.buttonSound = Resources.Load<FmodSoundSequence>("Sound/SelectButton");
            // Each option element gets a fresh change event whose only listener is the matching
            // handler on the view.
            options.steeringElement.changeEvent = new SteeringControlChangedEvent();
            options.steeringElement.changeEvent.AddListener(view.OnSteerinControlChangeEvent);
            options.throttleElement = Make<ThrottleControlOptionsElement>(options.transform, "Throttle");
            options.throttleElement.throttleOptions = Tweens<ThrottleControlType>(options.throttleElement);
            options.throttleElement.buttonSound = Resources.Load<FmodSoundSequence>("Sound/SelectButton");
            options.throttleElement.changeEvent = new ThrottleControlChangedEvent();
            options.throttleElement.changeEvent.AddListener(view.OnThrottleControlChangeEvent);
            options.gearElement = Make<GearControlOptionsElement>(options.transform, "Gear");
            options.gearElement.gearOptions = Tweens<GearControlType>(options.gearElement);
            options.gearElement.buttonSound = Resources.Load<FmodSoundSequence>("Sound/SelectButton");
            options.gearElement.changeEvent = new GearControlChangedEvent();
            options.gearElement.changeEvent.AddListener(view.OnGearControlChangeEvent);
            // controlOptions must be set before the modes are made, because Mode copies it into
            // each mode's elementOption.
            view.controlOptions = options;
            // Mode 0, BUTTONS, offers simple steer or arrow buttons, with no throttle or a button.
            // Mode 1, TOUCH, offers touch, swipe or tilt steering, with touch or button throttle.
            view.controlModes = new[]
            {
                Mode(view, 0, "BUTTONS", new[] { SteerControlType.SimpleSteer, SteerControlType.ArrowButtons },
                    new[] { ThrottleControlType.None, ThrottleControlType.Button }),
                Mode(view, 1, "TOUCH", new[] { SteerControlType.Touch, SteerControlType.SwipeControl, SteerControlType.Tilt },
                    new[] { ThrottleControlType.Touch, ThrottleControlType.Button }),
            };
        }

        /// <summary>
        /// The first entry of each array becomes that mode's default, so array order matters, and
        /// an empty steering or throttle array throws IndexOutOfRangeException. Gear choice is
        /// always Auto or Manual, with no default set here.
        /// </summary>
        static ControlsElement Mode(ControlsView view, int id, string title, SteerControlType[] steering, ThrottleControlType[] throttle)
        {
            var mode = Make<ControlsElement>(view.transform, "Mode " + title);
            mode.itemID = id;
            mode.contentTitle = title;
            mode.selectorRectTween = Tween(mode, "Selector");
            mode.elementOption = view.controlOptions;
            mode.supportedSteeringControls = steering.ToList();
            mode.supportedThrottleControls = throttle.ToList();
            mode.supportedGearControls = new List<GearControlType> { GearControlType.Auto, GearControlType.Manual };
            mode.defaultSteeringControl = steering[0];
            mode.defaultThrottleControl = throttle[0];
            mode.selectEvent = new ControlElementSelectEvet();
            mode.selectEvent.AddListener(view.OnGameControllerModeChanged);
            return mode;
        }

        // The on-screen driving controls of a mobile input, under view: a tween for each steering and throttle control,
        // the gearbox, and the groups shown while the engine runs or is off.
        public static void MobileControls(MobileInput m, Component view)
        {
            // The prefixes keep the names apart. Steering type Tilt, for example, becomes "Steer
            // Tilt", and Tween then adds its suffix to give "Steer Tilt Tween".
            m.steerinControls = Tweens<SteerControlType>(view, "Steer ");
            m.throttleControls = Tweens<ThrottleControlType>(view, "Throttle ");
            m.gearBoxTween = Tween(view, "Gearbox");
            m.runningCarComponents = Make<UITweenGroupOdin>(view.transform, "Running Car");
            m.stopCarComponents = Make<UITweenGroupOdin>(view.transform, "Stopped Car");
        }

        static void MusicPlayer(GarageUIManager ui)
        {
            var view = View<MusicPlayerView>(ui);
            // Each music cell keeps the Localize component of its state text.
            view.loopScrollRect = List<MusicElementView>(view, cell => cell.roomStateText = Localized(cell, "State").GetComponent<Localize>());
        }

        static void Rooms(GarageUIManager ui)
        {
            var list = View<GameListView>(ui);
            // Each room cell also gets a reference back to the list view.
            list.loopScrollRect = List<GameElementView>(list, cell =>
            {
                cell.roomStateText = Localized(cell, "State").GetComponent<Localize>();
                cell.gameListView = list;
            });

            var stat = View<GameStatView>(ui);
            // The player row is an inactive template, and its rows are meant for the Players
            // content rect made next.
            stat.playerListObject = Make<PlayerView>(stat.transform, "Player", false).gameObject;
            stat.content = Make<RectTransform>(stat.transform, "Players");
            stat.startGameButton = Make<CustomButton>(stat.transform, "Start Game");
            stat.gameModeText = Localized(stat, "Game Mode");

            var join = View<AutoJoinRoomView>(ui);
            // Two car render sprites, for Falcon and Hawk, loaded from Resources.
            join.carRenderers = new List<Sprite> { Resources.Load<Sprite>("Sprites/Renders/Falcon"), Resources.Load<Sprite>("Sprites/Renders/Hawk") };
            join.playerItem = JoinItem(join, "Player");
            join.opponentItem = JoinItem(join, "Opponent");
        }

        /// <summary>
        /// The player and opponent items both point back to the join view and get a title text and
        /// a car name text.
        /// </summary>
        static AutoJoinPlayerItem JoinItem(AutoJoinRoomView view, string name)
        {
            var item = Make<AutoJoinPlayerItem>(view.transform, name);
            item.autoJoinRoomView = view;
            item.playerNameTextStatic = Localized(item, "Name Title");
            item.carNameText = Localized(item, "Car Name");
            return item;
        }

        // ---- helpers ----

        static T View<T>(Component parent, bool shown = false) where T : View { return Make<T>(parent.transform, null, shown); }

        // A tweened panel (with the canvas group its buttons' code reaches).
        static UITweenOdin Tween(Component owner, string name)
        {
            // Tween adds " Tween" to the given name and puts a CanvasGroup on the same object.
            var tween = Make<UITweenOdin>(owner.transform, name + " Tween");
            tween.With<CanvasGroup>();
            return tween;
        }

        static Dictionary<TKey, UITweenOdin> Tweens<TKey>(Component owner, string prefix = "")
        {
            // Distinct drops enum members that share an underlying value, since ToDictionary would
            // throw ArgumentException on a duplicate key.
            return Enum.GetValues(typeof(TKey)).Cast<TKey>().Distinct().ToDictionary(k => k, k => Tween(owner, prefix + k));
        }

        static List<T> Many<T>(Component owner, string name, int count) where T : Component
        {
            // Names count from 0, so Many with "Quality" and 3 gives Quality 0, Quality 1 and
            // Quality 2.
            return Enumerable.Range(0, count).Select(i => Make<T>(owner.transform, name + " " + i)).ToList();
        }

        // A text that shows an I2 term (the code reaches its Localize component).
        static TMP_Text Localized(Component owner, string name)
        {
            var text = Make<TextMeshProUGUI>(owner.transform, name);
            text.With<Localize>();
            return text;
        }

        /// <summary>
        /// Loads an FmodSoundSequence from Sound/ plus the name, or null if none is there.
        /// </summary>
        static FmodSoundSequence Sound(string name) { return Resources.Load<FmodSoundSequence>("Sound/" + name); }

        static HorizontalScrollSnap Snap(Component owner)
        {
            // The snap gets a Content child that it keeps as its content.
            var snap = Make<HorizontalScrollSnap>(owner.transform, "Scroll Snap");
            snap.content = Make<RectTransform>(snap.transform, "Content");
            return snap;
        }

        // A colour picker's palette image, whose texture the picker samples.
        static RectTransform Palette(Component owner, string name)
        {
            var image = Make<Image>(owner.transform, name);
            // The sprite is loaded from Sprites/Palettes/ plus the element's name, so the name
            // given must match the asset's name.
            image.sprite = Resources.Load<Sprite>("Sprites/Palettes/" + name);
            return image.rectTransform;
        }

        // A recycling list whose cells are clones of an inactive template cell.
        static LoopScrollRect List<T>(Component owner, Action<T> setCell) where T : Component
        {
            // Builds a vertical loop scroll rect with a Content child, and gives it an inactive
            // template cell.
            var list = Make<LoopVerticalScrollRect>(owner.transform, "List");
            list.content = Make<RectTransform>(list.transform, "Content");
            var cell = Make<T>(list.transform, "Cell", false);
            // setCell runs once, on the template, before it is handed over as the prefab.
            setCell(cell);
            list.prefabSource.prefab = cell.gameObject;
            list.dataSource.message = "SetNetworkRoom"; // the cells' index handler (GameElementView, MusicElementView)
            return list;
        }
    }
}
