// Stand-in for the Everyplay recording SDK: nothing is captured. It reports itself ready for recording on a later
// frame once someone listens; recordings, thumbnails and sharing are recorded in EveryplayHost, and sharing a
// recording "uploads" it (upload start and finish on later frames).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Hosting;

public static class Everyplay
{
    public delegate void ReadyForRecordingDelegate(bool enabled);
    public delegate void RecordingStartedDelegate();
    public delegate void RecordingStoppedDelegate();
    public delegate void UploadDidStartDelegate(int videoId);
    public delegate void UploadDidCompleteDelegate(int videoId);

    static ReadyForRecordingDelegate s_Ready;
    internal static bool s_Recording, s_Paused;

    // A new listener hears on a later frame that recording is supported.
    public static event ReadyForRecordingDelegate ReadyForRecording
    {
        add
        {
            s_Ready += value;
            Later.Run(() => { if (s_Ready != null && Array.IndexOf(s_Ready.GetInvocationList(), value) >= 0) value(true); });
        }
        remove { s_Ready -= value; }
    }
    public static event RecordingStartedDelegate RecordingStarted;
    public static event RecordingStoppedDelegate RecordingStopped;
    public static event UploadDidStartDelegate UploadDidStart;
    public static event UploadDidCompleteDelegate UploadDidComplete;

    public static bool IsReadyForRecording() { return true; }
    public static bool IsRecording() { return s_Recording; }

    public static void StartRecording()
    {
        if (s_Recording) return;
        s_Recording = true;
        s_Paused = false;
        var h = RecordingStarted; if (h != null) h();
    }

    public static void StopRecording()
    {
        if (!s_Recording) return;
        s_Recording = false;
        EveryplayHost.Recordings++;
        var h = RecordingStopped; if (h != null) h();
    }

    public static void PauseRecording() { if (s_Recording) s_Paused = true; }
    public static void ResumeRecording() { s_Paused = false; }
    public static void TakeThumbnail() { if (s_Recording) EveryplayHost.Thumbnails++; }
    public static void SetThumbnailTargetTexture(Texture2D texture) { EveryplayHost.ThumbnailTarget = texture; }
    public static void PlayLastRecording() { EveryplayHost.Actions.Add("PlayLastRecording"); }
    public static void Show() { EveryplayHost.Actions.Add("Show"); }

    // The player shares the last recording: it uploads as the next video id.
    public static void ShowSharingModal()
    {
        EveryplayHost.Actions.Add("ShowSharingModal");
        if (EveryplayHost.Recordings == 0) return;
        int id = ++EveryplayHost.Uploads;
        Later.Run(() => { var h = UploadDidStart; if (h != null) h(id); });
        Later.Run(() => { var h = UploadDidComplete; if (h != null) h(id); }, 2);
    }
}

namespace UnityEngine.Hosting
{
    public static class EveryplayHost
    {
        public static int Recordings, Thumbnails, Uploads;
        public static Texture2D ThumbnailTarget;
        public static readonly List<string> Actions = new List<string>();
        public static bool Paused { get { return Everyplay.s_Paused; } }

        public static void Reset()
        {
            Recordings = Thumbnails = Uploads = 0;
            ThumbnailTarget = null;
            Actions.Clear();
            Everyplay.s_Recording = Everyplay.s_Paused = false;
        }
    }
}
