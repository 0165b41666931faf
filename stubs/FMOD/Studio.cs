// Stand-in for the FMOD Studio API handles (EventInstance, EventDescription, Bus): they record state and parameters; no sound.
using FMODUnity.Hosting;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }

    public struct ATTRIBUTES_3D
    {
        public Vector3 position, velocity, forward, up;
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public enum EVENT_PROPERTY { MINIMUM_DISTANCE, MAXIMUM_DISTANCE }

    public struct EventInstance
    {
        internal EventState state;
        internal EventInstance(EventState s) { state = s; }

        public bool isValid() { return state != null && !state.Released; }
        public void clearHandle() { state = null; }

        public RESULT start()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            state.StartCount++; state.Playing = true;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            state.Playing = false; state.LastStop = mode;
            return RESULT.OK;
        }

        public RESULT release()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            // The handle goes invalid at once and Playing is left as it was, whereas FMOD keeps a
            // playing instance and its handle alive until it stops.
            state.Released = true;
            return RESULT.OK;
        }

        public RESULT setParameterValue(string name, float value)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            // Any name is stored here, where FMOD returns an error for a parameter the event does
            // not have.
            state.Parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            state.Attributes = attributes;
            return RESULT.OK;
        }

        public RESULT setProperty(EVENT_PROPERTY index, float value)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            state.Properties[index] = value;
            return RESULT.OK;
        }
    }

    public struct EventDescription
    {
        internal string path;
        internal EventDescription(string p) { path = p; }

        /// <summary>No bank data is read, so every event reports itself as 2D.</summary>
        public RESULT is3D(out bool is3D)
        {
            is3D = false;
            return path == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    public struct Bus
    {
        internal BusState state;
        internal Bus(BusState s) { state = s; }

        public RESULT setVolume(float volume)
        {
            if (state == null) return RESULT.ERR_INVALID_HANDLE;
            state.Volume = volume;
            return RESULT.OK;
        }
    }
}
