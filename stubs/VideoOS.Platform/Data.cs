// Stand-in for the MIP SDK's analytics event types, and for the Event Server: each event it
// receives is one line of events.txt in the site folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace VideoOS.Platform.Data
{
    public class EventSource
    {
        public FQID FQID { get; set; }
        public string Name { get; set; }
    }

    public class EventHeader
    {
        public Guid ID { get; set; }
        public string Type { get; set; }
        public DateTime Timestamp { get; set; }
        public string Message { get; set; }
        public EventSource Source { get; set; }
        public string CustomTag { get; set; }
    }

    public class Vendor
    {
        public string Name { get; set; }
    }

    public class TPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class PointList : List<TPoint>
    {
    }

    public class TColor
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }

    public class TPolygon
    {
        public TColor Color { get; set; }
        public PointList PointList { get; set; }
    }

    public class AnalyticsObject
    {
        public string Name { get; set; }
        public bool AlarmTrigger { get; set; }
        public string Value { get; set; }
        public double Confidence { get; set; }
        public string Description { get; set; }
        public TPolygon Polygon { get; set; }
    }

    public class AnalyticsObjectList : List<AnalyticsObject>
    {
    }

    public class AnalyticsEvent
    {
        public EventHeader EventHeader { get; set; }
        public string Location { get; set; }
        public Vendor Vendor { get; set; }
        public AnalyticsObjectList ObjectList { get; set; }
    }

    public static class EventServer
    {
        private static string EventsFile
        {
            get { return Path.Combine(Site.Folder, "events.txt"); }
        }

        internal static void Record(EventHeader header)
        {
            File.AppendAllText(EventsFile, string.Join("\t", header.ID, header.Timestamp.ToString("o"), header.Type,
                header.Source.FQID.ObjectId, header.Source.Name, header.CustomTag) + Environment.NewLine);
        }

        /// <summary>
        /// The events that the Event Server has received, oldest first.
        /// </summary>
        public static List<EventHeader> GetEvents()
        {
            if (!File.Exists(EventsFile)) return new List<EventHeader>();
            return File.ReadAllLines(EventsFile).Select(line => line.Split('\t')).Select(f => new EventHeader()
            {
                ID = Guid.Parse(f[0]),
                Timestamp = DateTime.Parse(f[1], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                Type = f[2],
                Source = new EventSource() { FQID = new FQID() { ObjectId = Guid.Parse(f[3]) }, Name = f[4] },
                CustomTag = f[5]
            }).ToList();
        }
    }
}
