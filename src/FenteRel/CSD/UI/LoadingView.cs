/*
 * Runs the loading screen: Show picks the hint text's font and material by the current I2 language
 * code and fills it with a random hint for that code before calling the base Show. LoadBackGround
 * loads a random numbered background sprite, a language-specific main logo and a small logo from
 * Resources, then sizes the background through the aspect ratio fitter cached in Awake.
 * UnLoadBackGround reverses this only while the view is not Active, clearing the three images,
 * unloading their textures and disabling the fitter. Awake must run before either background
 * method, since both use the cached fitter.
 */
namespace FenteRel.CSD.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using FenteRel.Utility;
    using Sirenix.OdinInspector;

    public class LoadingView : View
    {
        #region Public Variables
        [FoldoutGroup("Loading Properties")]
        public Image backGroundImage;
        [FoldoutGroup("Loading Properties")]
        public Image mainLogoImage;
        [FoldoutGroup("Loading Properties")]
        public Image smallLogoImage;
        [FoldoutGroup("Loading Properties")]
        public int totalBGCount = 1;
        [FoldoutGroup("Loading Properties")]
        [ReadOnly]
        [Tooltip("BG Name starts from 1. Like Splash_1.")]
        public string imagePrefix = "Splash_";
        [FoldoutGroup("Loading Properties")]
        public TMP_Text hintText;
        [FoldoutGroup("Loading Properties")]
        public GameHintsDatabase hintsDatabase;
        [FoldoutGroup("Hint Text Font Data")]
        public TMP_FontAsset arabicFont;
        [FoldoutGroup("Hint Text Font Data")]
        public TMP_FontAsset englishFont;
        [FoldoutGroup("Hint Text Font Data")]
        public Material arabicFontMaterial;
        [FoldoutGroup("Hint Text Font Data")]
        public Material englishFontMaterial;
        #endregion
        #region Unity Callbacks
        public override void Awake()
        {
            base.Awake();
            // GetComponent returns null if the background image has no AspectRatioFitter, and then
            // both background methods throw.
            m_AspectRatioFitter = backGroundImage.GetComponent<AspectRatioFitter>();
        }
        #endregion
        #region Public Methods
        public override void Show(bool isOptionalTween = false)
        {
            // Only the exact code "en" selects the English assets; every other language code gets
            // the Arabic font and material.
            hintText.font = I2.Loc.LocalizationManager.CurrentLanguageCode == "en" ? englishFont : arabicFont;
            hintText.fontSharedMaterial = I2.Loc.LocalizationManager.CurrentLanguageCode == "en" ? englishFontMaterial : arabicFontMaterial;
            hintText.text = hintsDatabase.GetRandomHint(I2.Loc.LocalizationManager.CurrentLanguageCode);
            base.Show(isOptionalTween);
        }
        /// <summary>
        /// Loads the back ground image.
        /// </summary>
        public void LoadBackGround()
        {
            // The int overload of Random.Range excludes the upper bound, so the +1 makes the last
            // image reachable; with totalBGCount 3 and the default prefix it loads Splash_1,
            // Splash_2 or Splash_3.
            backGroundImage.sprite = Resources.Load<Sprite>(imagePrefix + Random.Range(1, totalBGCount + 1));
            mainLogoImage.sprite = Resources.Load<Sprite>("CSDMain_" + I2.Loc.LocalizationManager.CurrentLanguageCode);
            smallLogoImage.sprite = Resources.Load<Sprite>("CSDSmall");
            m_AspectRatioFitter.enabled = true;
            // Ratio comes from the texture's pixel size, e.g. 1920 by 1080 gives about 1.78;
            // Resources.Load returns null for a missing sprite, so a bad name makes this line
            // throw.
            m_AspectRatioFitter.aspectRatio = (float)backGroundImage.sprite.texture.width / (float)backGroundImage.sprite.texture.height;
        }
        /// <summary>
        /// Unloads the back ground.
        /// </summary>
        public void UnLoadBackGround()
        {
            // While the view is Active this does nothing, so textures are never released under a
            // visible screen.
            if (!Active)
            {
                Sprite sprite = backGroundImage.sprite;
                // Each image drops its sprite before that sprite's texture is unloaded, and the
                // null check skips images that were never loaded.
                backGroundImage.sprite = null;
                if (sprite)
                {
                    Resources.UnloadAsset(sprite.texture);
                }
                sprite = mainLogoImage.sprite;
                mainLogoImage.sprite = null;
                if (sprite)
                {
                    Resources.UnloadAsset(sprite.texture);
                }
                sprite = smallLogoImage.sprite;
                smallLogoImage.sprite = null;
                if (sprite)
                {
                    Resources.UnloadAsset(sprite.texture);
                }
                m_AspectRatioFitter.enabled = false;
            }
        }
        #endregion
        #region Private Variables
        private AspectRatioFitter m_AspectRatioFitter;
        #endregion
    }
}
