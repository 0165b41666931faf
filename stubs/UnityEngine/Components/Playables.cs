// Stand-in for UnityEngine.Playables' PlayableDirector: a timeline clock that advances with game time and stops at its duration.
using System;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public ScriptableObject playableAsset;
        // Length of the timeline in seconds; the scene that owns the director sets it.
        public double duration;
        public double time;
        public event Action<PlayableDirector> stopped;

        bool m_Playing, m_Paused;

        public PlayableDirector() { ComponentLoop.Ensure(); }

        public void Play() { m_Playing = true; m_Paused = false; }
        public void Play(ScriptableObject asset) { playableAsset = asset; time = 0; Play(); }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void Resume() { if (m_Playing) m_Paused = false; }

        internal void Frame(float dt)
        {
            if (!m_Playing || m_Paused || !enabled || !gameObject.activeInHierarchy) return;
            time += dt;
            if (time < duration) return;
            m_Playing = false;
            time = 0;
            if (stopped != null) stopped(this);
        }
    }
}
