using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Tests
{
    /// <summary>
    /// Files of a test: the simulated sensors named by TEMPAR_BLE_DEVICES and a database file.
    /// </summary>
    public static class Simulation
    {
        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "tempar-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void UseSensors(params object[] sensors)
        {
            var path = Path.Combine(NewFolder(), "sensors.json");
            File.WriteAllText(path, JsonConvert.SerializeObject(sensors));
            Environment.SetEnvironmentVariable("TEMPAR_BLE_DEVICES", path);
        }

        /// <summary>Log entries with temperatures start, start + step, ... and humidity 40 + i.</summary>
        public static object[] Logs(int count, double start, double step)
        {
            return Enumerable.Range(0, count)
                .Select(i => (object)new { temperature = start + i * step, humidity = 40.0 + i })
                .ToArray();
        }

        public static void WaitUntil(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                System.Threading.Thread.Sleep(50);
            }
        }
    }
}
