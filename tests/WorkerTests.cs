/*
 * These xUnit tests feed hand-built camera metadata packets through AIObjectMetaWorker using
 * TestSite helpers, then check the worker's counters and the events collected by EventServer. The
 * tests cover packet filtering, turning each best shot into one analytics event with an encoded
 * CustomTag, rejecting packets that are malformed or have no best shot, the bit packing in
 * face_v1, and the 32x32 hitmap's clamping at the frame edge.
 */
using System;
using System.Linq;
using AICameraServerPlugIn;
using AICameraServiceWorker;
using VideoOS.Platform.Data;
using Xunit;

namespace Tests
{
    public class WorkerTests
    {
        /// <summary>
        /// The fixed UTC frame time is a base that each packet and best-shot time in the tests is
        /// offset from.
        /// </summary>
        private static readonly DateTime FrameTime = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Builds the expected Base64 text of a 32x32 hitmap stored as 128 bytes, four per row.
        /// Each index given sets that byte to 0xF0, marking its four high bits. For example,
        /// indices 0, 4, 8 and 12 mark columns 0-3 of rows 0-3.
        /// </summary>
        private static string Hitmap(params int[] bytesOfF0)
        {
            byte[] bits = new byte[128];
            foreach (int i in bytesOfF0)
            {
                bits[i] = 0xF0;
            }
            return Convert.ToBase64String(bits);
        }

        [Fact]
        public void OnlyElmebexVideoAnalyticsFramesAreQueued()
        {
            string frame = TestSite.Packet(FrameTime);
            // The three inputs are an unchanged frame, the same frame with its namespace prefix
            // renamed, and an event-only stream. All three count as received, but only the
            // unchanged frame counts as a sent analytics frame.
            AIObjectMetaWorker worker = TestSite.RunWorker(frame,
                frame.Replace("tnssamsung", "tnsother"),
                "<tt:MetadataStream xmlns:tt=\"http://www.onvif.org/ver10/schema\" xmlns:tnssamsung=\"x\"><tt:Event/></tt:MetadataStream>");

            Assert.Equal(3, worker.nRcv);
            Assert.Equal(1, worker.nVASend);
        }

        [Fact]
        public void EachBestShotBecomesOneAnalyticsEvent()
        {
            string face = "<tt:HumanFace><fc:Gender>Male</fc:Gender><fc:AgeType>Young</fc:AgeType><fc:Accessory>"
                + "<fc:Opticals><fc:Wear>true</fc:Wear></fc:Opticals><fc:Mask><fc:Wear>false</fc:Wear></fc:Mask></fc:Accessory></tt:HumanFace>";
            string person = "<tt:HumanBody><bd:Gender>Female</bd:Gender><bd:Clothing><bd:Tops><tt:Color>"
                + "<tt:ColorCluster><tt:ColorString>Red</tt:ColorString></tt:ColorCluster><tt:ColorCluster><tt:ColorString>Blue</tt:ColorString></tt:ColorCluster>"
                + "</tt:Color></bd:Tops></bd:Clothing><bd:Belonging><bd:Bag><bd:Category>Backpack</bd:Category></bd:Bag></bd:Belonging></tt:HumanBody>";
            string road = "<tt:VehicleInfo><tt:Type>Bus</tt:Type><tt:Color><tt:ColorCluster><tt:ColorString>Yellow</tt:ColorString></tt:ColorCluster></tt:Color></tt:VehicleInfo>"
                + "<tt:LicensePlateInfo><tt:PlateNumber>12AB3456</tt:PlateNumber></tt:LicensePlateInfo>";
            DateTime bestShot = FrameTime.AddSeconds(3);
            // Local wall-clock bounds taken around the run let the timestamp check allow for
            // however long the worker takes.
            DateTime start = DateTime.Now;

            // The first packet's car has no best shot and must produce nothing. The second packet
            // carries five objects with best shots, which are expected as five events in the same
            // order.
            TestSite.RunWorker(
                TestSite.Packet(FrameTime, TestSite.Vehicle(1, "Car", "Red,White", null)),
                TestSite.Packet(FrameTime.AddSeconds(1),
                    TestSite.Vehicle(1, "Car", "Red,White", bestShot, "left=\"0.5\" top=\"0.6\" right=\"0.6\" bottom=\"0.5\""),
                    TestSite.Obj(2, TestSite.SmallBox, "Human", person, bestShot),
                    TestSite.Obj(3, TestSite.SmallBox, "Face", face, bestShot),
                    TestSite.Obj(4, TestSite.SmallBox, "LicensePlate", "", bestShot),
                    TestSite.Obj(5, TestSite.SmallBox, "WisenetRoadAI Vehicle", road, bestShot)));
            DateTime end = DateTime.Now;

            EventHeader[] events = EventServer.GetEvents().ToArray();
            string small = Hitmap(0, 4, 8, 12);
            Assert.Equal(new[] { "Vehicle", "Person", "Face", "LicensePlate", "RoadAI" }, events.Select(e => e.Type));
            // The car's first box (rows and columns 0-3) is tracked into its best shot (rows and columns 16-19).
            Assert.Equal("1005143000000000**" + Hitmap(0, 4, 8, 12, 66, 70, 74, 78), events[0].CustomTag);
            Assert.Equal("1005148000100000**" + small, events[1].CustomTag);
            Assert.Equal("1005221800000000**" + small, events[2].CustomTag);
            Assert.Equal("1005000000000000**" + small, events[3].CustomTag);
            Assert.Equal("Bus;Yellow;12AB3456;**" + small, events[4].CustomTag);
            Assert.All(events, e => Assert.Equal("Cam1", e.Source.Name));
            // The event time is the best shot's, two seconds after the frame that sent it.
            Assert.InRange(events[1].Timestamp, start.AddSeconds(2), end.AddSeconds(2));
        }

        [Fact]
        public void FramesWithoutBestShotsAndBrokenPacketsSendNothing()
        {
            string good = TestSite.Packet(FrameTime, TestSite.Vehicle(1, "Truck", "Blue", FrameTime));

            // Of the four inputs, only the last can send. The first has no best shot, the second
            // is cut off halfway through its text, and the third has its UtcTime attribute
            // renamed.
            AIObjectMetaWorker worker = TestSite.RunWorker(
                TestSite.Packet(FrameTime, TestSite.Vehicle(1, "Truck", "Blue", null)),
                good.Substring(0, good.Length / 2),
                good.Replace("UtcTime=", "Time="),
                good);

            Assert.Equal(1, worker.nBestShotSend);
            Assert.Equal("Vehicle", Assert.Single(EventServer.GetEvents()).Type);
        }

        [Fact]
        public void MetadataClassesKeepEachFieldInItsBits()
        {
            // Each field is set to a high value, so any overlap between fields would corrupt
            // either the packed value or the values read back.
            face_v1 face = new face_v1() { Likelihood = 255, Gender = 15, Age = 15, Hat = 3, Glass = 3, Mask = 2 };
            face_v1 read = new face_v1();
            read.SetUInt64(face.GetUInt64());

            Assert.Equal(0x10FFFFFC00000000UL, new face_v1() { Likelihood = 255, Gender = 15, Age = 15, Hat = 3, Glass = 3, Mask = 3 }.GetUInt64());
            // Version is never set on face, yet it is expected to read back as 1.
            Assert.Equal(new ulong[] { 1, 255, 15, 15, 3, 3, 2 }, new[] { read.Version, read.Likelihood, read.Gender, read.Age, read.Hat, read.Glass, read.Mask });
        }

        [Fact]
        public void HitmapKeepsBoxesOutsideTheFrameInItsEdgeCells()
        {
            ObjHitmap32x32 outside = new ObjHitmap32x32();
            // Every coordinate lies at or beyond the frame's edge, or outside its range.
            outside.SetBox(0.99, -0.5, 1.5, -0.1);

            byte[] corner = new byte[128];
            // Only byte 3's lowest bit is set, which under the four-bytes-per-row layout is row 0,
            // column 31.
            corner[3] = 0x01;
            Assert.Equal(Convert.ToBase64String(corner), outside.GetBase64());
        }
    }
}
