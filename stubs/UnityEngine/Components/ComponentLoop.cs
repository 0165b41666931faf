// Part of the Unity stand-in's engine: runs the physics step after each round of FixedUpdate, and moves nav agents and timelines each frame.
using UnityEngine.AI;
using UnityEngine.Hosting;
using UnityEngine.Playables;

namespace UnityEngine
{
    internal static class ComponentLoop
    {
        static bool s_Hooked;

        // Called when a physics, navigation or timeline component is made; hooks into the player loop once.
        internal static void Ensure()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            UnityHost.FixedStepped += () => PhysicsWorld.Step(Time.fixedDeltaTime);
            UnityHost.FrameUpdated += Frame;
        }

        static void Frame()
        {
            float dt = Time.deltaTime;
            foreach (var agent in Object.FindObjectsOfType<NavMeshAgent>()) agent.Frame(dt);
            foreach (var director in Object.FindObjectsOfType<PlayableDirector>()) director.Frame(dt);
        }
    }
}
