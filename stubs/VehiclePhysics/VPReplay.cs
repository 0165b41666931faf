// Stand-in for Vehicle Physics Pro's replay: VPReplayAsset holds recorded frames, VPReplay plays them back on the vehicle.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VehiclePhysics
{
    public class VPReplayAsset : ScriptableObject
    {
        [Serializable]
        public class Frame
        {
            public Vector3 position;
            public Quaternion rotation = Quaternion.identity;
            public int[] vehicleData = new int[0]; // the Vehicle channel at that moment (speed, rpm, gear...)
        }

        public float timeStep = 0.02f; // s between frames
        public List<Frame> frames = new List<Frame>();
    }

    // Plays a replay asset: while playing the vehicle is paused and follows the frames (pose, velocity, vehicle data);
    // at the end it goes back to Idle and the vehicle drives on from there.
    public class VPReplay : VehicleBehaviour
    {
        public enum State { Idle, Playing }
        public enum PlayMode { FromBegin }

        public State state { get; protected set; }

        protected VPReplayAsset m_Asset;
        float m_Time;

        public void LoadReplayFromAsset(VPReplayAsset asset)
        {
            m_Asset = asset;
            m_Time = 0f;
        }

        public void Play(PlayMode mode)
        {
            if (m_Asset == null || m_Asset.frames == null || m_Asset.frames.Count == 0 || vehicle == null) return;
            m_Time = 0f;
            state = State.Playing;
            vehicle.paused = true;
        }

        public void Stop()
        {
            if (state == State.Idle) return;
            state = State.Idle;
            if (vehicle != null) vehicle.paused = false;
        }

        public override void OnDisableVehicle() { Stop(); }

        public override void FixedUpdateVehicle()
        {
            if (state != State.Playing) return;
            var frames = m_Asset.frames;
            float step = Mathf.Max(m_Asset.timeStep, 0.001f);
            m_Time += Time.fixedDeltaTime;
            float at = m_Time / step;
            int i = Mathf.Min((int)at, frames.Count - 1), j = Mathf.Min(i + 1, frames.Count - 1);
            VPReplayAsset.Frame a = frames[i], b = frames[j];
            float t = j > i ? at - i : 0f;
            ApplyFrame(Vector3.Lerp(a.position, b.position, t), Quaternion.Lerp(a.rotation, b.rotation, t), (b.position - a.position) / step);
            int[] output = vehicle.data.Get(Channel.Vehicle);
            if (a.vehicleData != null) Array.Copy(a.vehicleData, output, Mathf.Min(a.vehicleData.Length, output.Length));
            if (at >= frames.Count - 1) Stop();
        }

        protected virtual void ApplyFrame(Vector3 position, Quaternion rotation, Vector3 velocity)
        {
            Transform tr = vehicle.cachedTransform;
            tr.position = position;
            tr.rotation = rotation;
            Rigidbody rb = vehicle.cachedRigidbody;
            if (rb != null)
            {
                rb.velocity = velocity;
                rb.angularVelocity = Vector3.zero;
            }
        }
    }
}
