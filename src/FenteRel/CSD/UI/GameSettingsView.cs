/*
 * Settings screen with a list of selectable items (environment, texture quality, refresh rate,
 * sound, music, language, nickname) that share one stepper slider and one effect preview.
 * Selecting an item makes its IGameSettings object and IGameSettingEffect current, moves the
 * highlight rect under it and rebuilds the slider labels from that setting's options. The next and
 * previous buttons step the current setting, animate its effect, sync the slider and write six
 * indices back to DataManager.GameSettingsData. The screen also shows a connect button unless a
 * connected, non-guest profile exists, and it keeps the nickname in DataManager and Photon.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using FenteRel.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    public class GameSettingsView : View
    {
        public GameObject gameConnectObject;
        public Image gameConnectImage;
        public Sprite gameCenterSprite;
        public Sprite gameServiceSprite;

        public RectTransform selectedUIRect;
        public List<SelectedObjectHighlighter> selectableObjectList;
        public Color32 selectedTextColor;
        public Color32 unSelectedTextColor;
        public AnimationCurve moveCurve;

        /// <summary>
        /// Set by SetSettingsDataObjects; SetSettingData compares it with the private setting
        /// instances below to find which index to show.
        /// </summary>
        public IGameSettings currentSelectedSettings;
        public Image settingElementImage;
        public TMP_Text settingElementNameText;
        public TMP_Text environmentSettingText;
        public TMP_Text textureQualitySettingText;
        public TMP_Text refreshRateSettingText;
        public TMP_Text soundSettingText;
        public TMP_Text musicSettingText;
        public TMP_Text languageSettingText;
        public TMP_Text nickNameSettingText;
        public TMP_Text fakeVisualText;
        public TMP_InputField nickNameInput;

        /// <summary>
        /// Keyed by the names used in SaveSettingData; replaced from DataManager on Start, Show and
        /// reset.
        /// </summary>
        public Dictionary<string, int> settingsData = new Dictionary<string, int>();
        /// <summary>
        /// Label slots under the slider; there must be at least one fewer than the longest option
        /// list, e.g. 10 for the 11 sound steps.
        /// </summary>
        public List<TMP_Text> settingsSliderDetailText = new List<TMP_Text>();
        public TMP_Text settingsSliderLastDetailText;
        public Slider gameSettingSlider;

        [Header("Setting Effect")]
        public EnviromentQualityEffect enviromentQualityEffect;
        public TextureQualityEffect textureQualityEffect;
        public RefreshRateEffect refreshRateEffect;
        public LanguageEffect languageEffect;
        public SoundEffect soundEffect;
        public NicknameEffect nicknameEffect;
        public MusicEffect musicEffect;

        /// <summary>
        /// Effect currently shown; SetSettingsDataObjects keeps only one effect object active.
        /// </summary>
        private IGameSettingEffect currentEffect;
        private EnvironmentSettings environmentSetting = new EnvironmentSettings();
        private TextureQualitySettings textureQualitySetting = new TextureQualitySettings();
        private RefreshRateSettings refreshRateSetting = new RefreshRateSettings();
        private SoundSettings soundSetting = new SoundSettings();
        private MusicSettings musicSetting = new MusicSettings();
        private LanguageSettings languageSetting = new LanguageSettings();
        private NickNameSettings nickNameSetting = new NickNameSettings();
        public override void Start()
        {
            base.Start();
            // Settings are loaded before InitEffects because the effects read each setting's
            // current index, e.g. TextureQualityEffect fills the image at
            // textureQualitySetting.currentSettingsIndex.
            ApplyGameSettingsData();
            InitEffects();

            ProfileManager.onGameProfileConnected += ProfileManager_onGameProfileConnected;
            // Called once directly so the connect button is right before any profile event fires.
            ProfileManager_onGameProfileConnected();
        }

        private void ProfileManager_onGameProfileConnected()
        {
            // The connect button stays visible for no profile, a guest profile or a profile that
            // is not connected.
            if (IsConnectedToGameServiceOrGameCenter())
            {
                gameConnectObject.SetActive(false);
            }
            else
            {
                gameConnectObject.SetActive(true);
                gameConnectImage.sprite = GetGameServiceSprite();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // The event is static, so it is removed here or it would keep calling into this
            // destroyed view.
            ProfileManager.onGameProfileConnected -= ProfileManager_onGameProfileConnected;
        }

        public void OnConnectGame()
        {
            Manager.ProfileManager.OnProfileSelect(GetProfileType());
        }

        public ProfileType GetProfileType()
        {
            return ProfileType.GameService;
        }

        public bool IsConnectedToGameServiceOrGameCenter()
        {
            if (Manager.ProfileManager.currentProfile == null || Manager.ProfileManager.currentProfile.ProfileType == ProfileType.Guest)
                return false;
            if (!Manager.ProfileManager.currentProfile.isConnected)
                return false;

            return true;
        }

        public Sprite GetGameServiceSprite()
        {
            return gameServiceSprite;
        }

        public void SetFakeVisualText(string value)
        {
            // Both labels and Photon's player nickname come from nickNameInput.text; ApplyRTLfix
            // is applied only to the shown labels.
            fakeVisualText.text = LocalizationManager.ApplyRTLfix(nickNameInput.text);
            nickNameSettingText.text = LocalizationManager.ApplyRTLfix(nickNameInput.text);

            PhotonNetwork.player.NickName = nickNameInput.text;
        }

        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);
            // Reloads stored data each time, opens on the environment item, and fills the nickname
            // field before SetFakeVisualText copies it to the labels.
            settingsData = DataManager.GameSettingsData;
            InitSettingsData();
            nickNameInput.text = DataManager.UserName;
            SetFakeVisualText(string.Empty);
        }

        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);
        }

        public void ApplyGameSettingsData()
        {
            // Each setting reads its stored index and writes its label; e.g. SoundSettings keeps
            // its current index when its key is missing. The nickname setting gets no InitSettings
            // call here.
            settingsData = DataManager.GameSettingsData;

            environmentSetting.InitSettings(settingsData, environmentSettingText);
            textureQualitySetting.InitSettings(settingsData, textureQualitySettingText);
            refreshRateSetting.InitSettings(settingsData, refreshRateSettingText);
            soundSetting.InitSettings(settingsData, soundSettingText);
            musicSetting.InitSettings(settingsData, musicSettingText);
            languageSetting.InitSettings(settingsData, languageSettingText);
        }

        private void InitEffects()
        {
            enviromentQualityEffect.InitSettingsEffect(environmentSetting);
            textureQualityEffect.InitSettingsEffect(textureQualitySetting);
            refreshRateEffect.InitSettingsEffect(refreshRateSetting);
            languageEffect.InitSettingsEffect(languageSetting);
            soundEffect.InitSettingsEffect(soundSetting);
            nicknameEffect.InitSettingsEffect(nickNameSetting);
            musicEffect.InitSettingsEffect(musicSetting);
        }

        private void SetSelectedRectParent(SelectedObjectHighlighter selectedObject)
        {
            // The highlight becomes a child of the selected item and then slides to its local
            // origin; sibling index 0 draws it behind the item's other children.
            selectedUIRect.transform.SetParent(selectedObject.transform);
            StopCoroutine("MoveSelectedTOCenter");
            StartCoroutine("MoveSelectedTOCenter");
            selectedUIRect.transform.SetSiblingIndex(0);
            // All items are reset first so only the selected one ends with the selected color and
            // interactive buttons.
            SetAllObjectColorDefault();
            selectedObject.SetTextColor(selectedTextColor);
            selectedObject.SetButtonsInteractable(true);
            // Hidden for every item; OnNickNameButton turns it back on after this call.
            nickNameInput.gameObject.SetActive(false);
        }

        private void SetAllObjectColorDefault()
        {
            for (int i = 0; i < selectableObjectList.Count; i++)
            {
                selectableObjectList[i].SetTextColor(unSelectedTextColor);
                selectableObjectList[i].SetButtonsInteractable(false);
            }
        }

        private void InitSettingsData()
        {
            SetSettingsDataObjects("ENVIRONMENT QUALITY", environmentSetting, enviromentQualityEffect);

            // Runs on every Show, so the screen always opens on environment quality; it uses a
            // different localization term than OnEnvirmentQualityButton.
            SetSelectedRectParent(selectableObjectList[0]);

            List<string> textList = new List<string>();
            for (int i = 0; i < environmentSetting.environmentSettingsList.Count; i++)
            {
                // Only the first character of each option is shown under the slider.
                textList.Add(environmentSetting.environmentSettingsList[i].Substring(0, 1));
            }
            SetSlider(textList, environmentSetting.currentSettingsIndex);
        }

        private void SetSettingsDataObjects(string settingsDataName, IGameSettings gameSetting, IGameSettingEffect settingEffect)
        {
            // Null only before the first selection; otherwise the previous effect is switched off.
            if (currentEffect != null)
            {
                currentEffect.gameObject.SetActive(false);
            }

            currentSelectedSettings = gameSetting;
            currentEffect = settingEffect;
            currentEffect.gameObject.SetActive(true);

            // Needs a Localize component on the name text; the string is a localization term, not
            // the shown text.
            settingElementNameText.GetComponent<Localize>().SetTerm(settingsDataName);
        }

        private void SetSettingData()
        {
            // Syncs the slider to the index the setting just moved to. Nickname matches no branch,
            // so the slider keeps its value, but the data is still saved.
            if (currentSelectedSettings.Equals(environmentSetting))
            {
                SetSliderValue(environmentSetting.currentSettingsIndex);
                // After an environment change, the texture quality limit is reapplied through
                // Refresh.
                textureQualitySetting.Refresh();
            }
            else if (currentSelectedSettings.Equals(textureQualitySetting))
            {
                SetSliderValue(textureQualitySetting.currentSettingsIndex);
            }
            else if (currentSelectedSettings.Equals(refreshRateSetting))
            {
                SetSliderValue(refreshRateSetting.currentSettingsIndex);
            }
            else if (currentSelectedSettings.Equals(soundSetting))
            {
                SetSliderValue(soundSetting.currentSettingsIndex);
            }
            else if (currentSelectedSettings.Equals(musicSetting))
            {
                SetSliderValue(musicSetting.currentSettingsIndex);
            }
            else if (currentSelectedSettings.Equals(languageSetting))
            {
                SetSliderValue(languageSetting.currentSettingsIndex);
            }

            SaveSettingData();
        }

        private void SetSlider(List<string> textList, int currentValue)
        {
            // All slots are hidden first so labels from a longer previous list do not remain
            // visible.
            for (int i = 0; i < settingsSliderDetailText.Count; i++)
            {
                settingsSliderDetailText[i].transform.parent.gameObject.SetActive(false);
            }

            // Every option but the last goes into a slot, and the last goes to the end label. For
            // sound's 11 entries, slots 0-9 show 0-90, the end label shows 100 and maxValue
            // becomes 10. textList must not be empty.
            for (int i = 0; i < textList.Count - 1; i++)
            {
                settingsSliderDetailText[i].transform.parent.gameObject.SetActive(true);
                settingsSliderDetailText[i].text = textList[i];
            }

            settingsSliderLastDetailText.text = textList[textList.Count - 1];

            // The slider runs from 0 to Count-1, so its value equals the setting index.
            gameSettingSlider.maxValue = textList.Count - 1;

            SetSliderValue(currentValue);
        }

        private void SetSliderValue(int currentValue)
        {
            gameSettingSlider.value = currentValue;
        }

        private void SaveSettingData()
        {
            // Six keys are written; the nickname is stored separately in DataManager.UserName.
            settingsData["EnvironmentSettings"] = environmentSetting.currentSettingsIndex;
            settingsData["TextureQualitySettings"] = textureQualitySetting.currentSettingsIndex;
            settingsData["RefreshRateSettings"] = refreshRateSetting.currentSettingsIndex;
            settingsData["SoundSettings"] = soundSetting.currentSettingsIndex;
            settingsData["MusicSettings"] = musicSetting.currentSettingsIndex;
            settingsData["LanguageSettings"] = languageSetting.currentSettingsIndex;

            // Reassigned so DataManager's setter receives the updated dictionary.
            DataManager.GameSettingsData = settingsData;
        }

        private IEnumerator MoveSelectedTOCenter()
        {
            // i climbs by 2 × deltaTime, so the loop ends after about half a second. Each frame
            // lerps from the current position, so the rect closes in faster than the curve alone
            // would move it.
            float rate = 2;
            float i = 0;

            while (i < 1.0f)
            {
                i += rate * Time.deltaTime;
                selectedUIRect.anchoredPosition3D = Vector3.Lerp(selectedUIRect.anchoredPosition3D, Vector3.zero, moveCurve.Evaluate(i));
                yield return 0;
            }
        }

        public void OnSelectItem()
        {
            // Used by item buttons; the selected object must carry a SelectedObjectHighlighter.
            GameObject selected = EventSystem.current.currentSelectedGameObject;
            SetSelectedRectParent(selected.GetComponent<SelectedObjectHighlighter>());
        }

        public void OnEnvirmentQualityButton()
        {
            SetSettingsDataObjects("ENVIRONMENT<SIZE=40> QUALITY", environmentSetting, enviromentQualityEffect);

            SetSelectedRectParent(selectableObjectList[0]);

            List<string> textList = new List<string>();
            for (int i = 0; i < environmentSetting.environmentSettingsList.Count; i++)
            {
                textList.Add(environmentSetting.environmentSettingsList[i].Substring(0, 1));
            }

            SetSlider(textList, environmentSetting.currentSettingsIndex);
        }

        public void OnTextureQualityButton()
        {
            SetSettingsDataObjects("TEXTURE<SIZE=40> QUALITY", textureQualitySetting, textureQualityEffect);

            SetSelectedRectParent(selectableObjectList[1]);

            List<string> textList = new List<string>();
            for (int i = 0; i < textureQualitySetting.textureQualitySettingsList.Count; i++)
            {
                // E.g. "LOW", "MEDIUM", "HIGH" give the labels "L", "M", "H"; an empty option name
                // would make Substring throw.
                textList.Add(textureQualitySetting.textureQualitySettingsList[i].Substring(0, 1));
            }

            SetSlider(textList, textureQualitySetting.currentSettingsIndex);
        }

        public void OnRefreshRateButton()
        {
            SetSettingsDataObjects("REFRESH RATE", refreshRateSetting, refreshRateEffect);

            SetSelectedRectParent(selectableObjectList[2]);

            List<string> textList = new List<string>();
            for (int i = 0; i < refreshRateSetting.refreshRateList.Count; i++)
            {
                textList.Add(refreshRateSetting.refreshRateList[i].ToString());
            }

            SetSlider(textList, refreshRateSetting.currentSettingsIndex);
        }

        public void OnSoundButton()
        {
            SetSettingsDataObjects("SOUND", soundSetting, soundEffect);

            SetSelectedRectParent(selectableObjectList[3]);

            List<string> textList = new List<string>();
            // Eleven labels 0, 10, ..., 100 match SoundSettings' index range of 0-10 times 10.
            for (int i = 0; i <= 10; i++)
            {
                textList.Add((i * 10).ToString());
            }

            SetSlider(textList, soundSetting.currentSettingsIndex);
        }

        public void OnMusicButton()
        {
            SetSettingsDataObjects("MUSIC", musicSetting, musicEffect);

            SetSelectedRectParent(selectableObjectList[4]);

            List<string> textList = new List<string>();
            for (int i = 0; i <= 10; i++)
            {
                textList.Add((i * 10).ToString());
            }

            SetSlider(textList, musicSetting.currentSettingsIndex);
        }

        public void OnLanguageButton()
        {
            SetSettingsDataObjects("LANGUAGE", languageSetting, languageEffect);

            SetSelectedRectParent(selectableObjectList[5]);

            List<string> textList = new List<string>();
            for (int i = 0; i < languageSetting.languageList.Count; i++)
            {
                textList.Add(languageSetting.languageList[i].Substring(0, 1));
            }

            SetSlider(textList, languageSetting.currentSettingsIndex);
        }

        public void OnNickNameButton()
        {
            SetSettingsDataObjects("NICK NAME", nickNameSetting, nicknameEffect);

            SetSelectedRectParent(selectableObjectList[6]);

            // Enabled after SetSelectedRectParent, which hides the input for every item.
            nickNameInput.text = DataManager.UserName;
            nickNameInput.gameObject.SetActive(true);
        }

        public void OnNickNameEndEdit(string nickName)
        {
            SetFakeVisualText(string.Empty);
            // Writes only when the name changed; the labels are refreshed either way.
            if (!DataManager.UserName.Equals(nickNameInput.text))
            {
                DataManager.UserName = nickNameInput.text;
                PhotonNetwork.player.NickName = nickNameInput.text;
            }
        }

        public void OnResetGameSetting()
        {
            // Defaults replace the stored data before each setting resets from them; the nickname
            // setting receives them too.
            settingsData = DataManager.DefaultGameSettingData;
            DataManager.GameSettingsData = settingsData;

            environmentSetting.ResetSetting(settingsData);
            textureQualitySetting.ResetSetting(settingsData);
            refreshRateSetting.ResetSetting(settingsData);
            soundSetting.ResetSetting(settingsData);
            musicSetting.ResetSetting(settingsData);
            languageSetting.ResetSetting(settingsData);
            nickNameSetting.ResetSetting(settingsData);
        }

        public void OnNextSettingButton()
        {
            // Order: the setting changes its index, the effect animates towards it, then
            // SetSettingData syncs the slider and saves.
            currentSelectedSettings.SetNextSetting();
            currentEffect.SetNextEffect();
            SetSettingData();
        }

        public void OnPreviousSettingButton()
        {
            currentSelectedSettings.SetPreviousSetting();
            currentEffect.SetPreviousEffect();
            SetSettingData();
        }
    }
}
