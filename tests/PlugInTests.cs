/*
 * Checks the server plug-in definition from two sides. Init must expose exactly one background
 * plug-in aimed at the Service environment, with a fixed name, manufacturer and version, and Close
 * must empty that list. Starting the background plug-in must then launch the worker executable
 * that lies beside the plug-in's assembly, which the test finds among the processes listed in
 * /proc.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AICameraServerPlugIn;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using Xunit;

namespace Tests
{
    public class PlugInTests
    {
        [Fact]
        public void InitRegistersTheServiceBackgroundPlugin()
        {
            AICameraServerDefinition definition = new AICameraServerDefinition();
            definition.Init();

            // Assert.Single fails on zero or on several plug-ins, so this also pins the count at
            // one.
            BackgroundPlugin plugin = Assert.Single(definition.BackgroundPlugins);
            Assert.Equal(new List<EnvironmentType>() { EnvironmentType.Service }, plugin.TargetEnvironments);
            Assert.Equal("AICameraServer", definition.Name);
            Assert.Equal("Elmebex Velnelor", definition.Manufacturer);
            Assert.Equal("1.0.5_240703", definition.VersionString);

            definition.Close();
            Assert.Empty(definition.BackgroundPlugins);
        }

        // Under Mono every worker is named mono-sgen: find it by the exe on its command line.
        private static List<int> WorkerProcesses(string exe)
        {
            // Only the all-digit entries of /proc are process ids. The command line is matched by
            // substring against the full exe path, so a worker started from another folder is not
            // counted.
            return Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(name => name.All(char.IsDigit))
                .Where(name => File.Exists("/proc/" + name + "/cmdline") && File.ReadAllText("/proc/" + name + "/cmdline").Contains(exe))
                .Select(int.Parse).ToList();
        }

        [Fact]
        public void BackgroundPluginStartsTheWorkerBesideThePlugin()
        {
            TestSite.Create();
            string exe = Path.Combine(Path.GetDirectoryName(typeof(AICameraServerDefinition).Assembly.Location), "AICameraServiceWorker.exe");
            // Workers already running before the test are recorded here and excluded below, so
            // they are neither mistaken for the new one nor killed.
            List<int> before = WorkerProcesses(exe);
            AICameraServerDefinition definition = new AICameraServerDefinition();
            definition.Init();
            BackgroundPlugin plugin = definition.BackgroundPlugins.Single();

            plugin.Init();
            // WaitFor polls up to 100 times, 100 ms apart (about 10 s), and then asserts, so a
            // worker that never starts fails the test instead of hanging it.
            TestSite.WaitFor(() => WorkerProcesses(exe).Except(before).Any());
            plugin.Close();
            // The test does not rely on Close to end the worker: it kills every worker that
            // appeared since the start and then waits until none of them is left.
            foreach (int id in WorkerProcesses(exe).Except(before))
            {
                Process.GetProcessById(id).Kill();
            }
            TestSite.WaitFor(() => !WorkerProcesses(exe).Except(before).Any());
        }
    }
}
