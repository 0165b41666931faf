using System;
using System.IO;
using UnityEngine.Hosting;

namespace CSD.Tests
{
    // Each test starts from an empty world with its own saved-data folder.
    public abstract class WorldTest : IDisposable
    {
        protected WorldTest()
        {
            string data = Path.Combine(Path.GetTempPath(), "csd-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("CSD_DATA", data);
            UnityHost.Reset();
        }

        public void Dispose() { UnityHost.Reset(); }
    }

    [Xunit.CollectionDefinition("world", DisableParallelization = true)]
    public class WorldCollection { }
}
