using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using VideoOS.Platform;
using VideoOS.Platform.Background;

namespace AICameraServerPlugIn.Background
{
    /// <summary>
    /// This BackgroundPlugin keeps the AICameraServiceWorker process running on the server.
    /// </summary>
	public class AICameraServerBackgroundPlugin : BackgroundPlugin
    {
        private bool _stop;
        private System.Threading.Thread _thread;

        /// <summary>
        /// A GUID that uniquely identifies the plug-in.
        /// </summary>
		public override Guid Id
        {
            get { return AICameraServerDefinition.AICameraServerBackgroundPlugin; }
        }

        /// <summary>
        /// The name of the plugin.
        /// </summary>
        public override string Name
        {
            get { return "AICameraServer BackgroundPlugin"; }
        }

        /// <summary>
        /// This method will be called once by VideoOS/Recording Server/Event Server
        /// before any other methods of the plugin will be called.
        /// Add code to initialize the plugin.
        /// </summary>
        public override void Init()
        {
            _stop = false;
            // A new Thread is a foreground thread by default, so the host process cannot finish
            // exiting while Run is still looping.
            _thread = new System.Threading.Thread(Run);
            _thread.Name = "AICameraServer Background Thread";
            _thread.Start();
        }
        /// <summary>
        /// This method will be called when the VideoOS/Recording Server/Event Server
        /// is exiting. Add code to close any resources or exit any threads.
        /// </summary>
        public override void Close()
        {
            // This only raises the flag and does not wait. Run notices it after its current sleep,
            // up to a minute later, and then kills the worker.
            _stop = true;
        }

        /// <summary>
        /// Defines which mode is being run, for the Background Plugin to be applicable.
        /// This BackgroundPlugin is limited to work in service mode only.
        /// </summary>
        public override List<EnvironmentType> TargetEnvironments
        {
            get
            {
                return new List<EnvironmentType>()
                {
                    EnvironmentType.Service
                };
            }
        }

        /// <summary>
        /// Supervises the worker: it kills any leftover copy, restarts the worker whenever none is
        /// running, and kills it on stop.
        /// </summary>
        private void Run()
        {
            string appPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // The worker executable must sit in the same folder as this plug-in's assembly.
            string execPath = Path.Combine(Path.GetDirectoryName(appPath), "AICameraServiceWorker.exe");

            EnvironmentManager.Instance.Log(false, "AICameraServer:background", "Now starting...", null);

            try
            {
                // A worker left over from an earlier run is killed so that the loop below starts a
                // fresh one. Only the first match is killed.
                Process[] processes = Process.GetProcessesByName("AICameraServiceWorker");
                if (processes.Length > 0)
                {
                    EnvironmentManager.Instance.Log(true, "AICameraServer:background", "already executed " + execPath);
                    processes[0].Kill();
                    EnvironmentManager.Instance.Log(false, "AICameraServer:background", "AICameraServiceWorker stopped", null);
                }
            }
            catch (Exception eAlways)
            {
                EnvironmentManager.Instance.Log(true, "AICameraServer:background", "Unable to kill " + execPath + " - " + eAlways.Message);
            }

            while (!_stop)
            {
                try
                {
                    // Matching is by process name only, so a same-named process started from any
                    // path counts as running.
                    Process[] processes = Process.GetProcessesByName("AICameraServiceWorker");
                    if (processes.Length == 0)
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo(execPath);
                        var myProcess = new Process()
                        {
                            StartInfo = startInfo
                        };
                        myProcess.Start();
                        EnvironmentManager.Instance.Log(false, "AICameraServer:background", "execute AICameraServiceWorker", null);
                    }
                }
                catch (Exception eAlways)
                {
                    EnvironmentManager.Instance.Log(true, "AICameraServer:background", "Unable to execute " + execPath + " - " + eAlways.Message);
                }

                // Polling every 60000 ms means a crashed worker can stay down for up to a minute.
                System.Threading.Thread.Sleep(60000);
            }

            EnvironmentManager.Instance.Log(false, "AICameraServer:background", "Now stopping...", null);

            try
            {
                Process[] processes = Process.GetProcessesByName("AICameraServiceWorker");
                if (processes.Length > 0)
                {
                    // Only the first matching process is killed; any others keep running.
                    processes[0].Kill();
                    EnvironmentManager.Instance.Log(false, "AICameraServer:background", "AICameraServiceWorker stopped", null);
                }
            }
            catch (Exception eAlways)
            {
                EnvironmentManager.Instance.Log(true, "AICameraServer:background", "Unable to kill " + execPath + " - " + eAlways.Message);
            }

            _thread = null;
        }
    }
}
