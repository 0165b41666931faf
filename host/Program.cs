// The host: plays Unity's part. It registers the scene builders, loads the boot scene, then runs the player loop
// paced to the clock and reads typed commands from standard input:
//   tap <object or view> <method> [args]   call a public method, as a button or a scene's UnityEvent would
//   press <input button or KeyCode>        the device's button or key, down for one frame
//   wait <seconds>                         let the game run
//   show                                   print the active views and the texts they show
//   pause / resume                         the app goes to the background and comes back (OnApplicationPause)
//   quit
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine.Hosting;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Register();
            // CSD_SERVERS=1: the local replacements of the game's servers answer for the code's server names.
            if (Environment.GetEnvironmentVariable("CSD_SERVERS") == "1") Environment.SetEnvironmentVariable("CSD_HOSTS", Servers.LocalServers.Start());
            UnityHost.LoadFirstScene();
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!UnityHost.QuitRequested)
            {
                string line;
                if (commands.TryTake(out line))
                {
                    if (!Commands.Run(line)) break;
                }
                else if (commands.IsCompleted) break;
                else UnityHost.RunSeconds(UnityHost.FrameStep, paced: true);
            }
            return 0;
        }
    }
}
