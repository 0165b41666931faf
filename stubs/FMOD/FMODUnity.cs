// Stand-in for FMOD's Unity integration (RuntimeManager, RuntimeUtils, StudioEventEmitter, [EventRef]): events and banks are recorded, nothing sounds.
using System;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity.Hosting;
using UnityEngine;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute { }

    public static class RuntimeUtils
    {
        public static void EnforceLibraryOrder() { }

        public static FMOD.ATTRIBUTES_3D To3DAttributes(Transform transform)
        {
            return new FMOD.ATTRIBUTES_3D { position = transform.position, forward = transform.forward, up = transform.up };
        }
    }

    public static class RuntimeManager
    {
        public static EventInstance CreateInstance(string path)
        {
            var s = new EventState { Path = path };
            // Any path gives a working instance here, where FMOD's RuntimeManager throws
            // EventNotFoundException for an event it cannot find.
            FmodRecord.instances.Add(s);
            return new EventInstance(s);
        }

        public static EventDescription GetEventDescription(string path) { return new EventDescription(path); }

        public static void PlayOneShot(string path, Vector3 position = default(Vector3))
        {
            // Only the path and position are recorded, so one-shots never show up in
            // FmodRecord.Instances; FMOD creates, starts and releases an instance.
            FmodRecord.oneShots.Add(new KeyValuePair<string, Vector3>(path, position));
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
        {
            // Only the transform is stored and the instance's Attributes are left alone, while
            // FMOD sets them from the transform and keeps them updated each frame.
            if (instance.isValid()) instance.state.AttachedTo = transform;
        }

        public static Bus GetBus(string path)
        {
            BusState s;
            if (!FmodRecord.buses.TryGetValue(path, out s)) FmodRecord.buses[path] = s = new BusState { Path = path };
            return new Bus(s);
        }

        /// <summary>Banks are named by their asset; a missing asset (no bank file shipped) is ignored.</summary>
        public static void LoadBank(TextAsset asset, bool loadSamples = false)
        {
            if (asset != null && !FmodRecord.banks.Contains(asset.name)) FmodRecord.banks.Add(asset.name);
        }

        /// <summary>
        /// One call drops the bank however often it was loaded, while FMOD's RuntimeManager counts
        /// loads and unloads only at zero.
        /// </summary>
        public static void UnloadBank(string bankName) { FmodRecord.banks.Remove(bankName); }
    }

    /// <summary>Plays its event when told to.</summary>
    public class StudioEventEmitter : MonoBehaviour
    {
        [EventRef] public string Event = "";
        EventInstance m_Instance;

        public void Play()
        {
            if (string.IsNullOrEmpty(Event)) return;
            if (!m_Instance.isValid()) m_Instance = RuntimeManager.CreateInstance(Event);
            RuntimeManager.AttachInstanceToGameObject(m_Instance, transform, GetComponent<Rigidbody>());
            m_Instance.start();
        }
    }
}

namespace FMODUnity.Hosting
{
    /// <summary>Everything the game asked FMOD to do, for the host and tests to read.</summary>
    public static class FmodRecord
    {
        internal static readonly List<EventState> instances = new List<EventState>();
        internal static readonly List<KeyValuePair<string, Vector3>> oneShots = new List<KeyValuePair<string, Vector3>>();
        internal static readonly Dictionary<string, BusState> buses = new Dictionary<string, BusState>();
        internal static readonly List<string> banks = new List<string>();

        public static IList<EventState> Instances { get { return instances.AsReadOnly(); } }
        public static IList<KeyValuePair<string, Vector3>> OneShots { get { return oneShots.AsReadOnly(); } }
        public static IList<string> LoadedBanks { get { return banks.AsReadOnly(); } }
        public static float BusVolume(string path) { BusState s; return buses.TryGetValue(path, out s) ? s.Volume : 1f; }
        public static EventState StateOf(EventInstance instance) { return instance.state; }

        public static void Reset() { instances.Clear(); oneShots.Clear(); buses.Clear(); banks.Clear(); }
    }

    /// <summary>What one created event instance has been told.</summary>
    public class EventState
    {
        public string Path;
        public int StartCount;
        public bool Playing, Released;
        public STOP_MODE? LastStop;
        public FMOD.ATTRIBUTES_3D Attributes;
        public Transform AttachedTo;
        public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
        public readonly Dictionary<EVENT_PROPERTY, float> Properties = new Dictionary<EVENT_PROPERTY, float>();
    }

    public class BusState
    {
        public string Path;
        public float Volume = 1f;
    }
}
