using System;
using System.IO;

namespace AICameraServiceWorker
{
    /// <summary>
    /// The worker runs as the child process of a service: each line, with its time, goes to
    /// AICameraServiceWorker.log in the worker's folder and to the console.
    /// </summary>
    static class DebugLog
    {
        public static bool bWriteAll = false;
        private static readonly object _lock = new object();

        public static void WriteLine(string text)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text;
            // The lock keeps lines from concurrent callers whole and in the same order on the
            // console and in the file.
            lock (_lock)
            {
                Console.WriteLine(line);
                // AppendAllText creates the file if needed, then opens and closes it for each
                // line.
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AICameraServiceWorker.log"), line + Environment.NewLine);
            }
        }
    }
}
