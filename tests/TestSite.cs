using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using AICameraServiceWorker;
using VideoOS.Platform;
using Xunit;

// The site folder is named by an environment variable, one for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A site of one camera, Cam1, with its metadata device, and packets of the kind an Elmebex camera sends.
    /// </summary>
    static class TestSite
    {
        /// <summary>
        /// Each call makes a new folder with a GUID name, so one test never sees another's packets.
        /// </summary>
        public static string Create()
        {
            string site = Path.Combine(Path.GetTempPath(), "site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(site, "Cam1", "metadata"));
            // This is process-wide. Site.Folder reads it on every access, so items created after
            // this call belong to the new site.
            Environment.SetEnvironmentVariable("XPROTECT_SITE", site);
            return site;
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms, about 10 seconds. The last check passes a late success
        /// and fails on timeout.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// Runs a worker on the packets as the worker program does, until all are parsed and their events sent.
        /// </summary>
        public static AIObjectMetaWorker RunWorker(params string[] packets)
        {
            string site = Create();
            for (int i = 0; i < packets.Length; i++)
            {
                // Names like 000.xml and 001.xml make the stub's ordinal name order match packet
                // order for up to 1000 packets.
                File.WriteAllText(Path.Combine(site, "Cam1", "metadata", i.ToString("D3") + ".xml"), packets[i]);
            }
            // The site holds only Cam1.
            Item camera = Configuration.Instance.GetItems().Single();
            AIObjectMetaWorker worker = new AIObjectMetaWorker();
            worker.InitMetadataSource(camera, camera.GetRelated().Single());
            // The live source delivers the files on its 100 ms timer, so this waits until every
            // packet has been received.
            WaitFor(() => worker.nRcv == packets.Length);
            // Parsing and sending are driven by hand for a fixed number of rounds: 4 per packet
            // plus 8, so 20 rounds for 3 packets.
            for (int i = 0; i < 4 * packets.Length + 8; i++)
            {
                worker.DoXmlParse();
                worker.DoEventSend();
            }
            return worker;
        }

        /// <summary>
        /// A Video Analytics frame; box coordinates of the objects are frame coordinates from 0 to 1.
        /// </summary>
        public static string Packet(DateTime utcTime, params string[] objects)
        {
            // UtcTime is written with invariant culture and a trailing Z, so the machine's culture
            // cannot change it. If the tnssamsung namespace is renamed, the worker queues no frame
            // (WorkerTests).
            return @"<?xml version=""1.0"" encoding=""UTF-8""?>
<tt:MetadataStream xmlns:tt=""http://www.onvif.org/ver10/schema"" xmlns:tnssamsung=""http://www.samsungcctv.com/2011/event/topics""
 xmlns:bd=""http://www.onvif.org/ver20/analytics/humanbody"" xmlns:fc=""http://www.onvif.org/ver20/analytics/humanface"">
<tt:VideoAnalytics><tt:Frame UtcTime=""" + utcTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + @""">
<tt:Transformation><tt:Translate x=""-1"" y=""-1""/><tt:Scale x=""2"" y=""2""/></tt:Transformation>
" + string.Concat(objects) + @"
</tt:Frame></tt:VideoAnalytics></tt:MetadataStream>";
        }

        /// <summary>
        /// Every object gets Likelihood 0.5. A null best-shot time leaves out ImageRef, and such an
        /// object sends no event.
        /// </summary>
        public static string Obj(int id, string box, string type, string info, DateTime? bestShotUtc)
        {
            // The name ends in Unix milliseconds: a best shot at 1970-01-01 00:00:01 UTC gives
            // /bestshot/ID_1_1000.jpg.
            string bestShot = bestShotUtc == null ? "" : "<tt:ImageRef>/bestshot/" + id + "_1_"
                + (long)(bestShotUtc.Value - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds + ".jpg</tt:ImageRef>";
            return "<tt:Object ObjectId=\"" + id + "\"><tt:Appearance><tt:Shape><tt:BoundingBox " + box + "/></tt:Shape>"
                + "<tt:Class><tt:Type Likelihood=\"0.5\">" + type + "</tt:Type></tt:Class>" + info + bestShot + "</tt:Appearance></tt:Object>\n";
        }

        public static string Vehicle(int id, string vehicleType, string colors, DateTime? bestShotUtc, string box = SmallBox)
        {
            // Empty entries are dropped, so "" gives an empty Color element with no clusters.
            string clusters = string.Concat(colors.Split(',').Where(c => c != "").Select(c => "<tt:ColorCluster><tt:ColorString>" + c + "</tt:ColorString></tt:ColorCluster>"));
            return Obj(id, box, "Vehicle", "<tt:VehicleInfo><tt:Type>" + vehicleType + "</tt:Type><tt:Color>" + clusters + "</tt:Color></tt:VehicleInfo>", bestShotUtc);
        }

        // Covers the cells of rows 0 to 3 and columns 0 to 3.
        public const string SmallBox = "left=\"0\" top=\"0\" right=\"0.1\" bottom=\"0.1\"";
    }
}
