using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// UI manager of the views that live across scenes: messages, popups, the top bar, the loading
    /// and intro screens.
    /// </summary>
    public class GlobalUIManager : UIManager
    {
        /// <summary>
        /// Set when the player accepts the drag race tutorial; the tutorial manager clears it.
        /// </summary>
        [HideInInspector]
        public bool userWantoPlayTutorial;
        /// <summary>
        /// Fonts by I2 language code.
        /// </summary>
        public Dictionary<string, TMP_FontAsset> localizeFont;
        public GameObject shareContentRect;

        /// <summary>
        /// Covers the screen with the loading view, with a fresh background, while the next scene
        /// loads.
        /// </summary>
        public void StartSceneLoader()
        {
            LoadingView loadingView = GetView<LoadingView>();
            loadingView.LoadBackGround();
            loadingView.Show();
        }
    }
}
