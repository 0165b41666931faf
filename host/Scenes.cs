// The scenes the game loads by name, in build order: the boot scene first, then those SceneManager names.
using UnityEngine.Hosting;

namespace Host
{
    public static class Scenes
    {
        public static void Register()
        {
            UnityHost.RegisterScene("Boot", Boot.Build);
            UnityHost.RegisterScene("Garage", Garage.Build);
        }
    }
}
