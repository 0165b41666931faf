/*
 * Lists the music player's tracks in a recycling scroll view. The track list comes from the music
 * player manager, found on first use and cached. Assigning the list also sets how many cells the
 * scroll view holds, after which RefreshCells redraws them. The list is loaded on Show, after the
 * base view is shown, and again whenever the search field changes.
 */
using ExitGames.Client.Photon;
using System.Collections.Generic;
using FenteRel.CSD.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    public class MusicPlayerView : View
    {
        private MusicPlayerManager m_MusicManager;
        public MusicPlayerManager MusicManager
        {
            get
            {
                // Looked up again on each access for as long as the lookup keeps returning null.
                if (m_MusicManager == null)
                {
                    m_MusicManager = Manager.GetManager<MusicPlayerManager>(); ;
                }
                return m_MusicManager;
            }
        }

        public LoopScrollRect loopScrollRect;
        public TMPro.TMP_InputField searchInputField;

        public TMPro.TMP_Text totalRoomText;

        public TMPro.TMP_Text totalPlayerText;


        public string searchText = string.Empty;

        public TMPro.TMP_Text gameModeText;

        public Image gameModeRendererImage;
        public List<PlayerView> playerElements = new List<PlayerView>();

        internal List<string> CurrentMusics {
            get => m_CurrentMusics;
            // Setting this is the only place that updates totalCount, so the scroll view's cell
            // count follows each new list.
            set {
                m_CurrentMusics = value;
                loopScrollRect.totalCount = m_CurrentMusics.Count;
            }
        }


        private List<string> m_CurrentMusics = new List<string>();
        private void OnEnableView()
        {
            CurrentMusics = GetMusicList();
            loopScrollRect.RefreshCells();
        }

        private void OnDisableView()
        {
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            OnDisableView();
        }

        public void OnSearchValueChanged()
        {
            searchText = searchInputField.text;
            // The search text is stored, but GetMusicList returns the full path list whatever it
            // holds.
            CurrentMusics = GetMusicList();
            loopScrollRect.RefreshCells();
        }

        public List<string> GetMusicList()
        {
            return MusicManager._curMusicPaths;
        }

        public override void Show(bool isOptionalTween = false)
        {
            // A second Show while already active is logged and does nothing.
            if (!Active)
            {

                base.Show(isOptionalTween);
                OnEnableView();

            }
            else
            {
                Debug.LogError("Trying To Show Two Time View");
            }
        }

        public override void Hide(bool isOptionalTween = false)
        {

            OnDisableView();

            base.Hide(isOptionalTween);

        }

        public void OnCreateNewEventButton()
        {
            this.Hide();
            this.GarageUIManager.ShowView<CreateGameView>();
        }

    }
}
