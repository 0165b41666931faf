/*
 * Draws one track row of the music list from the music player view's lists, refreshing itself each
 * frame and returning to the pool once the track list becomes shorter than its index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    using Network = com.FenteRel.Network;
    /// <summary>
    /// Row for one track in the music list; it reuses the room-row layout and keeps its track index
    /// in musicIndex.
    /// </summary>
    public class MusicElementView : View
    {
        public TMPro.TMP_Text gameNameText;

        public Button selectedButton;

        public MusicPlayerView musicPlayerView;

        public I2.Loc.Localize roomStateText;
        internal Network.NetworkRoom networkRoom;



        public TMPro.TMP_Text gamePlayerCountText;

        public TMPro.TMP_Text serialNoText;

        int musicIndex;

        public override void OnEnable()
        {
            musicPlayerView = GarageUIManager.GetView<MusicPlayerView>();
        }

        private void Update()
        {
            // Example: with 2 tracks, a row holding index 2 needs a count of 3, so it is pooled.
            if (musicPlayerView.CurrentMusics.Count < musicIndex + 1)
            {
                ResourceManager.Instance.ReturnObjectToPool(gameObject);
            }
            else
            {
                SetNetworkRoom(musicIndex);
            }
        }


        public void SetNetworkRoom(int index)
        {
            if (index < musicPlayerView.CurrentMusics.Count)
            {
                musicIndex = index;

                gameObject.SetActive(true);

                serialNoText.text = (musicIndex + 1).ToString();
                // The index is checked against the track list but read from the name list, so the
                // name list must be at least as long; a name such as Track.mp3 shows as Track.
                gameNameText.text = I2.Loc.LocalizationManager.ApplyRTLfix(musicPlayerView.MusicManager._curMusicNames[musicIndex].Replace(".mp3", string.Empty));
            }
        }

        public void Dispose()
        {
            gameObject.SetActive(false);
        }

        public void OnPlay()
        {
            // Plays the path at the same index as the shown name.
            musicPlayerView.MusicManager.PlayMusic(musicPlayerView.MusicManager._curMusicPaths[musicIndex]);
        }

        public void AddToPlayList()
        {
        }
    }
}
