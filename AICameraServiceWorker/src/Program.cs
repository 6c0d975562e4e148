/*
 * Builds one AIObjectMetaWorker per camera and metadata device pair, then keeps the process alive
 * while a timer repeatedly lets each worker parse its queued packets and send the resulting
 * events. The timer is one-shot and is restarted only after a pass ends, so passes never overlap.
 * Each pass serves the workers in the order the cameras were listed.
 */
using System.Collections.Generic;
using System.Threading;
using VideoOS.Platform;

namespace AICameraServiceWorker
{
    static class Program
    {
        /// <summary>
        /// One AIObjectMetaWorker for each camera that has a metadata device; a timer parses the
        /// queued packets and sends the events until the process is ended.
        /// </summary>
        static void Main()
        {
            List<AIObjectMetaWorker> workers = new List<AIObjectMetaWorker>();
            foreach (Item camera in Configuration.Instance.GetItems())
            {
                // One worker is made for each related item, so a camera with no related items gets
                // no worker, and one with several gets several.
                foreach (Item metadata in camera.GetRelated())
                {
                    AIObjectMetaWorker worker = new AIObjectMetaWorker();
                    worker.InitMetadataSource(camera, metadata);
                    workers.Add(worker);
                }
            }
            DebugLog.WriteLine("AICameraServiceWorker: started, cameras with metadata: " + workers.Count);

            // AutoReset is false, so the 10 ms wait starts again only when the finally block
            // restarts the timer. A slow pass therefore delays the next one instead of running
            // beside it, and an exception still schedules the next pass.
            System.Timers.Timer timer = new System.Timers.Timer(10) { AutoReset = false };
            timer.Elapsed += (sender, e) =>
            {
                try
                {
                    foreach (AIObjectMetaWorker worker in workers)
                    {
                        // Each worker parses and then sends before the next worker is served, so
                        // the events a parse produces can go out in the same pass.
                        worker.DoXmlParse();
                        worker.DoEventSend();
                    }
                }
                finally
                {
                    timer.Start();
                }
            };
            timer.Start();
            // Elapsed runs on thread-pool threads, so the main thread only has to stay alive.
            // Nothing here stops the timer; the process ends only when it is killed.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
