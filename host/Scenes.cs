// The scenes the game loads by name, in build order: the boot scene first, then those SceneManager names.
using UnityEngine.Hosting;

namespace Host
{
    public static class Scenes
    {
        public static void Register()
        {
            Layers.Define("Vehicles", 8);   // the project's layers (its Tag Manager), set before any scene asks for them
            Layers.Define("Animal", 9);
            Layers.Define("WheelCollider", 10);
            UnityHost.RegisterScene("Boot", Boot.Build);
            UnityHost.RegisterScene("Garage", Garage.Build);
            UnityHost.RegisterScene("TestDrive", TestDrive.Build);
            UnityHost.RegisterScene("DragRace", DragRace.Build);
            UnityHost.RegisterScene("ClimbingChallenge", ClimbingChallenge.Build);
            UnityHost.RegisterScene("FreeRoam", FreeRoam.Build);
            Remote.Install();
            UnityHost.RegisterScene("Hack", Hack.Build);
        }
    }
}
