/*
 * Bridges the Everyplay recording plugin's callbacks to static events on this manager and wraps
 * the plugin's recording calls. Awake subscribes five private handlers to Everyplay events, and
 * OnDestroy removes the same five, so the two lists must stay matched. Each handler logs and then
 * raises its matching static event. The ready handler also caches the reported flag, and
 * StartRecording checks that flag before asking the plugin to record. The remaining public methods
 * forward straight to Everyplay.
 */
using UnityEngine;

namespace FenteRel.CSD
{
    public class EveryPlayManager : Manager
    {
        public delegate void OnEveryPlayRecordingReady();

        public delegate void OnRecordingStarted();

        public delegate void OnRecordingStoped();

        public delegate void OnUploadingFinished();

        public delegate void OnUploadingStarted();

        /// <summary>
        /// Holds the last value the plugin reported through ReadyForRecording. It stays false until
        /// that callback arrives, so StartRecording does nothing before then.
        /// </summary>
        private bool                      isReadyForRecording;
        /// <summary>
        /// The events are static, so subscribers need no reference to a manager instance. They are
        /// raised only from the Everyplay handlers below.
        /// </summary>
        public static event OnEveryPlayRecordingReady onEveryPlayRecordingReady;

        private void RaiseOnEveryPlayRecordingReady()
        {
            // The delegate is null when nobody has subscribed, and invoking it then would throw;
            // the same check guards every Raise method here.
            if (onEveryPlayRecordingReady != null)
            {
                onEveryPlayRecordingReady();
            }
        }

        public static event OnRecordingStarted onRecordingStarted;

        private void RaiseOnRecordingStarted()
        {
            if (onRecordingStarted != null)
            {
                onRecordingStarted();
            }
        }

        public static event OnRecordingStoped onRecordingStoped;

        private void RaiseOnRecordingStoped()
        {
            if (onRecordingStoped != null)
            {
                onRecordingStoped();
            }
        }

        public static event OnUploadingStarted onUploadingStarted;

        private void RaiseOnUploadingStarted()
        {
            if (onUploadingStarted != null)
            {
                onUploadingStarted();
            }
        }

        public static event OnUploadingFinished onUploadingFinished;

        private void RaiseOnUploadingFinished()
        {
            if (onUploadingFinished != null)
            {
                onUploadingFinished();
            }
        }

        /// <summary>
        /// Each += here has a matching -= in OnDestroy, so the plugin does not keep calling
        /// handlers on a destroyed manager.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            Everyplay.ReadyForRecording += Everyplay_ReadyForRecording;
            Everyplay.RecordingStarted  += Everyplay_RecordingStarted;
            Everyplay.RecordingStopped  += Everyplay_RecordingStopped;
            Everyplay.UploadDidStart    += Everyplay_UploadDidStart;
            Everyplay.UploadDidComplete += Everyplay_UploadDidComplete;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Everyplay.ReadyForRecording -= Everyplay_ReadyForRecording;
            Everyplay.RecordingStarted  -= Everyplay_RecordingStarted;
            Everyplay.RecordingStopped  -= Everyplay_RecordingStopped;
            Everyplay.UploadDidStart    -= Everyplay_UploadDidStart;
            Everyplay.UploadDidComplete -= Everyplay_UploadDidComplete;
        }

        /// <summary>
        /// The flag is stored even when false, so a later false report blocks StartRecording again.
        /// Only a true report raises the ready event.
        /// </summary>
        private void Everyplay_ReadyForRecording(bool enabled)
        {
            Debug.Log("Ready for recording : " + enabled);
            isReadyForRecording = enabled;

            if (isReadyForRecording)
            {
                RaiseOnEveryPlayRecordingReady();
            }
        }

        private void Everyplay_RecordingStarted()
        {
            Debug.Log("Recording started");
            RaiseOnRecordingStarted();
        }

        private void Everyplay_RecordingStopped()
        {
            Debug.Log("Recording ended");
            RaiseOnRecordingStoped();
        }

        /// <summary>
        /// The video id is ignored, so listeners learn only that an upload started, not which
        /// video.
        /// </summary>
        private void Everyplay_UploadDidStart(int videoId)
        {
            Debug.Log("Upload started");
            RaiseOnUploadingStarted();
        }

        private void Everyplay_UploadDidComplete(int videoId)
        {
            Debug.Log("Upload ended");
            RaiseOnUploadingFinished();
        }

        /// <summary>
        /// Acts on the cached callback value rather than on IsReadyForRecording. When the flag is
        /// false the request is logged and dropped, with no event raised.
        /// </summary>
        public void StartRecording()
        {
            Debug.Log("Start Recording : " + isReadyForRecording);

            if (isReadyForRecording)
            {
                Everyplay.StartRecording();
            }
        }

        public void StopRecording()
        {
            Debug.Log("Stop Recording");
            Everyplay.StopRecording();
        }

        public void PauseRecording()
        {
            Everyplay.PauseRecording();
        }

        public void ResumeRecording()
        {
            Everyplay.ResumeRecording();
        }

        public void TakeThumbnail()
        {
            Everyplay.TakeThumbnail();
        }

        /// <summary>
        /// Queries the plugin directly, independent of the cached flag that StartRecording uses.
        /// </summary>
        public bool IsReadyForRecording()
        {
            return Everyplay.IsReadyForRecording();
        }

        public bool IsRecording()
        {
            return Everyplay.IsRecording();
        }

        public void PlayLastRecording()
        {
            Everyplay.PlayLastRecording();
        }

        public void ShareLastRecording()
        {
            Everyplay.ShowSharingModal();
        }

        public void ShowRecordingView()
        {
            Everyplay.Show();
        }

        /// <summary>
        /// Registers the texture with the plugin as the thumbnail target; TakeThumbnail is the
        /// separate call that requests a capture.
        /// </summary>
        public void SetThumbnail(Texture2D thumbTexture)
        {
            Everyplay.SetThumbnailTargetTexture(thumbTexture);
        }
    }
}
