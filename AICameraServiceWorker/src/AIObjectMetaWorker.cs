/*
 * Turns live camera metadata into analytics events for one camera and its metadata item.
 * InitMetadataSource must run first: it loads the road-vehicle XPath list and subscribes to the
 * metadata live source, whose content handler filters packets and queues the raw XML. DoXmlParse
 * then takes one packet per call, maps each detected object's bounding box into 0..1 coordinates
 * and keeps a short per-object box history. When an object carries an image reference, a custom
 * tag, a hitmap and a rectangle are built and an AnalyticsEvent is queued. DoEventSend sends one
 * queued event per call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Live;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Globalization;
using System.Timers;
using AICameraServerPlugIn;

namespace AICameraServiceWorker
{
    /// <summary>
    /// Holds two hand-off queues (raw XML, finished events) and a box history that ties successive
    /// frames of the same object together.
    /// </summary>
    class AIObjectMetaWorker
    {
        VideoOS.Platform.Item _ItemCamera;
        VideoOS.Platform.Item _ItemMetadata; 
        /// <summary>
        /// Stays null if InitMetadataSource fails, in which case no content events ever arrive.
        /// </summary>
        private MetadataLiveSource _metadataLiveSource; // See example in Samples, namespace CSharpSamples, file CSharpSample31LiveAndPlaybackMetaData.cs
        /// <summary>
        /// ConcurrentQueue lets the live-source handlers enqueue while DoXmlParse and DoEventSend
        /// dequeue, possibly from another thread.
        /// </summary>
        private ConcurrentQueue<string> _queueXml = new ConcurrentQueue<string>();
        private ConcurrentQueue<AnalyticsEvent> _queueEvent = new ConcurrentQueue<AnalyticsEvent>();
        /// <summary>
        /// A plain List touched only by DoXmlParse and parseXmlObj, so those calls must not run
        /// concurrently with each other.
        /// </summary>
        private List<ObjBoundingBox> lstObjBoundingBox = new List<ObjBoundingBox>();
        /// <summary>
        /// Holds the last packet taken by DoXmlParse, even one that later fails to parse.
        /// </summary>
        public string strCurMeta = "";

        /// <summary>
        /// nRcv counts every non-null content packet, nVASend only those queued for parsing,
        /// nBestShotSend objects whose image reference was found.
        /// </summary>
        public int nRcv = 0;
        public int nVASend = 0;
        public int nBestShotSend = 0;

        /// <summary>
        /// XPath expressions for road-vehicle attributes; filled by GetFFPath and read in
        /// parseXmlObjFFVehicleInfo.
        /// </summary>
        private List<string> lstFFMetaPath;

        /// <summary>
        /// Must be called before DoXmlParse or DoEventSend, since it sets _ItemCamera, which
        /// MakeAnalyticsEvent reads for the event source.
        /// </summary>
        public void InitMetadataSource(VideoOS.Platform.Item itemCamera, VideoOS.Platform.Item itemMetadata)
        {
            _ItemCamera = itemCamera;
            _ItemMetadata = itemMetadata;

            // Runs outside the try, so a missing or unreadable schema file throws to the caller
            // before any live source is created.
            GetFFPath();

            try
            {
                _metadataLiveSource = new MetadataLiveSource(itemMetadata);
                // Set before Init so the source starts delivering live content; handlers are
                // attached only after Init succeeds.
                _metadataLiveSource.LiveModeStart = true;
                _metadataLiveSource.Init();
                _metadataLiveSource.LiveContentEvent += OnLiveContentEvent;
                _metadataLiveSource.LiveStatusEvent += OnLiveStatusEvent;
                _metadataLiveSource.ErrorEvent += OnErrorEvent;                
            }
            catch (Exception ex)
            {
                DebugLog.WriteLine("AICameraServiceWorker: Could not Init:" + ex.Message);
                // Clearing the field on failure leaves the worker idle instead of
                // half-initialised.
                _metadataLiveSource = null;
            }
        }

        /// <summary>
        /// Producer side of the pipeline: does no XML parsing, only a cheap substring test before
        /// queuing.
        /// </summary>
        private void OnLiveContentEvent(MetadataLiveSource sender, MetadataLiveContent e)
        {
            if (e.Content != null)
            {
                string strMeta = e.Content.GetMetadataString();
                if (DebugLog.bWriteAll)
                {
                    // Newlines are replaced so each packet fits on one log line.
                    string strMetaReplace = strMeta.Replace("\n", " ");
                    DebugLog.WriteLine("AICameraServiceWorker: " + strMetaReplace);
                }

                ++nRcv;

                // Both the vendor prefix and a VideoAnalytics element must appear somewhere in the
                // text; other packets are counted in nRcv but dropped.
                if ( strMeta.Contains("tnssamsung") && 
                     strMeta.Contains("tt:VideoAnalytics"))
                {
                    _queueXml.Enqueue(strMeta);
                    ++nVASend;
                }
            }

        }

        /// <summary>
        /// Tests ChangedStatusFlags rather than current status, so each condition is logged when it
        /// changes, not on every status event.
        /// </summary>
        private void OnLiveStatusEvent(object sender, LiveStatusEventArgs args)
	    {
            if (args != null)
            {
                if ((args.ChangedStatusFlags & LiveStatusFlags.CameraConnectionLost) != 0)
                {
                    DebugLog.WriteLine("AICameraServiceWorker: CameraConnectionLost");                    
                }
                if ((args.ChangedStatusFlags & LiveStatusFlags.DatabaseFail) != 0)
                {
                    DebugLog.WriteLine("AICameraServiceWorker : DatabaseFail");                    
                }
                if ((args.ChangedStatusFlags & LiveStatusFlags.DiskFull) != 0)
                {
                    DebugLog.WriteLine("AICameraServiceWorker: DiskFull");                    
                }
            }
            return;
	    }

        private void OnErrorEvent(MetadataLiveSource sender, Exception exception)
        {
            // Communication errors are logged by type only, while any other exception is logged in
            // full.
            if (exception is CommunicationMIPException)
            {
                DebugLog.WriteLine("AICameraServiceWorker - CommunicationMIPException");
                return;
            }
            DebugLog.WriteLine("AICameraServiceWorker: " + exception.ToString());
        }

        /// <summary>
        /// Consumer of _queueXml: handles at most one packet per call and does nothing when the
        /// queue is empty.
        /// </summary>
        public void DoXmlParse()
        {
            string xmlPacket = "";
            if (_queueXml.TryDequeue(out xmlPacket))
            {
                strCurMeta = xmlPacket;

                XmlDocument xdoc = new XmlDocument();
                try
                {
                    xdoc.LoadXml(xmlPacket);
                }
                catch (Exception exp)
                {
                    DebugLog.WriteLine("AICameraServiceWorker: LoadXml fail " + exp.ToString());
                    return;
                }

                XmlNode root = xdoc.DocumentElement;
                // Later XPath queries use the prefixes registered here, so every lookup below
                // depends on this manager.
                XmlNamespaceManager nsmgr = null;
                try
                {
                    nsmgr = new XmlNamespaceManager(xdoc.NameTable);
                }
                catch (Exception exp)
                {
                    DebugLog.WriteLine("AICameraServiceWorker: init XmlNamespaceManager fail " + exp.ToString());
                    return;
                }

                if (nsmgr == null)
                {
                    DebugLog.WriteLine("AICameraServiceWorker: XmlNamespaceManager is null ");
                    return;
                }

                bool isElmebexTechwinXML = false;
                try
                {
                    XmlAttributeCollection rootAttrCollection = root.Attributes;
                    foreach (XmlAttribute rootAttribute in rootAttrCollection)
                    {
                        // Every root attribute is registered with its local name as prefix, so a
                        // declaration like xmlns:tt makes the tt: prefix usable in the queries
                        // below.
                        nsmgr.AddNamespace(rootAttribute.LocalName, rootAttribute.Value);
                        // The loop also confirms that the vendor namespace is declared on the root
                        // element; the substring test in OnLiveContentEvent could match text
                        // anywhere in the packet.
                        if (rootAttribute.LocalName.Equals("tnssamsung")) isElmebexTechwinXML = true;
                    }
                }
                catch (Exception exp)
                {
                    DebugLog.WriteLine("AICameraServiceWorker: AddNamespace fail " + exp.ToString());
                    return;
                }

                // Packets without that declaration are logged in full and dropped.
                if (!isElmebexTechwinXML)
                {
                    DebugLog.WriteLine("AICameraServiceWorker: this is not ElmebexTechwin XML metadata");
                    string strMetaReplace = xmlPacket.Replace("\n", " ");
                    DebugLog.WriteLine("AICameraServiceWorker: " + strMetaReplace);                    
                    return;
                }
                                  
                XmlNode frameNode = null;
                try
                {
                    // The leading // searches the whole document for the first Frame under
                    // VideoAnalytics; its UtcTime and child Object nodes drive the rest of the
                    // parse.
                    frameNode = root.SelectSingleNode("//tt:VideoAnalytics/tt:Frame", nsmgr);
                }
                catch (Exception exp)
                {
                    DebugLog.WriteLine("AICameraServiceWorker: tt:VideoAnalytics/tt:Frame fail " + exp.ToString());
                    return;
                }

                string xmlTimeStr = "";
                try
                {
                    xmlTimeStr = frameNode.Attributes["UtcTime"].Value;
                    //"2021-06-24T02:03:12.29Z"
                }
                catch (Exception exp)
                {
                    DebugLog.WriteLine("AICameraServiceWorker: Attributes[UtcTime] fail " + exp.ToString());
                    string strMetaReplace = xmlPacket.Replace("\n", " ");
                    DebugLog.WriteLine("AICameraServiceWorker: " + strMetaReplace);
                    return;
                }

                // Both values start as the current local time, which remains the frame time if
                // parsing fails below.
                DateTime datetimeNow = System.DateTime.Now;
                DateTime xmlTimeUtc = System.DateTime.Now;
                try
                {
                    // Parse yields a local-kind DateTime for a Z-suffixed string, and
                    // ToUniversalTime converts it back to UTC ticks for comparison with the
                    // image-reference time.
                    datetimeNow = System.DateTime.Parse(xmlTimeStr);
                    xmlTimeUtc = datetimeNow.ToUniversalTime();
                }
                catch (Exception exp)
                {
                    // Unlike the lookup failures above, a parse failure only logs and continues
                    // with the fallback time.
                    DebugLog.WriteLine("AICameraServiceWorker: DateTime.Parse fail " + exp.ToString());
                    string strMetaReplace = xmlPacket.Replace("\n", " ");
                    DebugLog.WriteLine("AICameraServiceWorker: " + strMetaReplace);
                }


                XmlNode transNode = null;
                try
                {
                    // The // prefix makes this search the whole document, not only frameNode's
                    // subtree.
                    transNode = frameNode.SelectSingleNode("//tt:Transformation/tt:Translate", nsmgr);
                }
                catch (Exception exp)
                {
                    DebugLog.WriteLine("AICameraServiceWorker: tt:Transformation/tt:Translate fail " + exp.ToString());
                    return;
                }

              
                string strTransXValue = "";
                string strTransYValue = "";
                // On a parse failure these stay 0; with zero scale too, every corner becomes
                // (0*0+0)/2+0.5 = 0.5.
                double fTransX_float = 0, fTransY_float = 0;
                try
                {
                     strTransXValue = transNode.Attributes["x"].Value;
                     strTransYValue = transNode.Attributes["y"].Value;

                     // InvariantCulture makes a dot the decimal separator whatever the machine
                     // locale.
                     fTransX_float = Double.Parse(strTransXValue, CultureInfo.InvariantCulture);
                     fTransY_float = Double.Parse(strTransYValue, CultureInfo.InvariantCulture);
                }
                catch (Exception exp)
                {
                    DebugLog.WriteLine("AICameraServiceWorker: transNode Parse fail " + exp.ToString());
                    string strMetaReplace = xmlPacket.Replace("\n", " ");
                    DebugLog.WriteLine("AICameraServiceWorker: " + strMetaReplace);
                }


                XmlNode scaleNode = null;
                try
                {
                    scaleNode = frameNode.SelectSingleNode("//tt:Transformation/tt:Scale", nsmgr);
                }
                catch (Exception exp)
                {
                    DebugLog.WriteLine("AICameraServiceWorker: tt:Transformation/tt:Scale fail " + exp.ToString());
                    return;
                }

            
                string strScaleXValue = "";
                string strScaleYValue = "";
                double fScaleX_float = 0, fScaleY_float = 0;
                try
                {
                    strScaleXValue = scaleNode.Attributes["x"].Value;
                    strScaleYValue = scaleNode.Attributes["y"].Value;

                    fScaleX_float = Double.Parse(strScaleXValue, CultureInfo.InvariantCulture);
                    fScaleY_float = Double.Parse(strScaleYValue, CultureInfo.InvariantCulture);
                }
                catch (Exception exp)
                {
                    DebugLog.WriteLine("AICameraServiceWorker: scaleNode Parse fail " + exp.ToString());
                    string strMetaReplace = xmlPacket.Replace("\n", " ");
                    DebugLog.WriteLine("AICameraServiceWorker: " + strMetaReplace);
                }


                XmlNodeList objectNodes = null;
                try
                {
                    // Only direct Object children of the frame are visited; each one is handled by
                    // parseXmlObj with the same transform and frame time.
                    objectNodes = frameNode.SelectNodes("tt:Object", nsmgr);
                    foreach (XmlNode objNode in objectNodes)
                    {
                        parseXmlObj(objNode,
                                    fTransX_float, fTransY_float,
                                    fScaleX_float, fScaleY_float,
                                    xmlPacket, xmlTimeUtc, nsmgr);
                    }

                    // Runs after all objects of this frame are stored, so boxes older than ten
                    // seconds before this frame's time are dropped, including those of objects
                    // that never produced a best shot.
                    long longExpireTicks = xmlTimeUtc.AddSeconds(-10).Ticks;
                    lstObjBoundingBox.RemoveAll(x => x.Ticks < longExpireTicks);
                }
                catch (Exception exp)
                {
                    DebugLog.WriteLine("AICameraServiceWorker: SelectNodes tt:Object fail " + exp.ToString());
                }
            }


        }

        /// <summary>
        /// Records the object's box in the history on every frame; only when an image reference is
        /// present does it go on to build and queue an event.
        /// </summary>
        private void parseXmlObj(XmlNode objNode,
                                 double fTransX, double fTransY,
                                 double fScaleX, double fScaleY,
                                 string meta, DateTime xmlTimeUtc, XmlNamespaceManager nsmgr)
        {
            ObjBoundingBox newBox = new ObjBoundingBox();

            long objId = 0;
            try
            {
                string strObjID = objNode.Attributes["ObjectId"].Value;
                // A missing or non-numeric ObjectId ends processing of this object before any box
                // is stored.
                newBox.ObjectId = Int64.Parse(strObjID, CultureInfo.InvariantCulture);
                objId = newBox.ObjectId;
            }
            catch (Exception exp)
            {
                DebugLog.WriteLine("AICameraServiceWorker: Attributes ObjectId fail " + exp.ToString());
                return;
            }

            // The frame time is stored on the box so the ten-second expiry in DoXmlParse can
            // compare ticks.
            newBox.Ticks = xmlTimeUtc.Ticks;          

            XmlNode appearanceNode = null;
            try
            {
                appearanceNode = objNode.SelectSingleNode("tt:Appearance/tt:Shape/tt:BoundingBox", nsmgr);
            }
            catch (Exception exp)
            {
                DebugLog.WriteLine("AICameraServiceWorker: tt:Appearance/tt:Shape/tt:BoundingBox fail " + exp.ToString());
                return;
            }

            string leftStr = appearanceNode.Attributes["left"].Value;
            string topStr = appearanceNode.Attributes["top"].Value;
            string rightStr = appearanceNode.Attributes["right"].Value;
            string bottomStr = appearanceNode.Attributes["bottom"].Value;

            // Corner values come from the Appearance bounding box and are turned into 0..1 values
            // in two steps below.
            newBox.left = Double.Parse(leftStr, CultureInfo.InvariantCulture);
            newBox.top = Double.Parse(topStr, CultureInfo.InvariantCulture);
            newBox.right = Double.Parse(rightStr, CultureInfo.InvariantCulture);
            newBox.bottom = Double.Parse(bottomStr, CultureInfo.InvariantCulture);

            // Applies the frame transform: value times scale plus translate.
            newBox.left = newBox.left * fScaleX;
            newBox.top = newBox.top * fScaleY;
            newBox.right = newBox.right * fScaleX;
            newBox.bottom = newBox.bottom * fScaleY;

            newBox.left = newBox.left + fTransX;
            newBox.top = newBox.top + fTransY;
            newBox.right = newBox.right + fTransX;
            newBox.bottom = newBox.bottom + fTransY;

            // Halving and adding 0.5 maps -1 to 0 and 1 to 1; for example left 250 with scale
            // 0.002 and translate -1 gives 0.5, then -0.5, then -0.25, then 0.25.
            newBox.left = newBox.left / 2;
            newBox.top = newBox.top / 2;
            newBox.right = newBox.right / 2;
            newBox.bottom = newBox.bottom / 2;

            newBox.left = newBox.left + 0.5;
            newBox.top = newBox.top + 0.5;
            newBox.right = newBox.right + 0.5;
            newBox.bottom = newBox.bottom + 0.5;

            // Added before the best-shot check, so every sighting of the object contributes to the
            // hitmap built when its best shot arrives.
            lstObjBoundingBox.Add(newBox);


            XmlNode bestShotNode = null;
            try
            {
                bestShotNode = objNode.SelectSingleNode("tt:Appearance/tt:ImageRef", nsmgr);
            }
            catch (Exception exp)
            {
                DebugLog.WriteLine("AICameraServiceWorker: tt:Appearance/tt:ImageRef fail " + exp.ToString());
                return;
            }

            // Objects without an image reference stop here and produce no event.
            if (bestShotNode == null) return;

            DebugLog.WriteLine("AICameraServiceWorker: BestShot found !");
            ++nBestShotSend;

            string strMetaReplace = meta.Replace("\n", " ");
            DebugLog.WriteLine("AICameraServiceWorker: " + strMetaReplace);

            XmlNode typeNode = null;
            try
            {
                typeNode = objNode.SelectSingleNode("tt:Appearance/tt:Class/tt:Type", nsmgr);
            }
            catch (Exception exp)
            {
                DebugLog.WriteLine("AICameraServiceWorker: tt:Appearance/tt:Class/tt:Type fail " + exp.ToString());
                return;
            }

            // Renaming Human to Person lets both labels reach the same person branch below.
            string type = typeNode.InnerText;         
            if (type == "Human")
            {
              type = "Person";
            }
            
            string customTag = "";

            XmlNode rootNode = null;
            try
            {
                rootNode = objNode.SelectSingleNode("tt:Appearance", nsmgr);
            }
            catch (Exception exp)
            {
                DebugLog.WriteLine("AICameraServiceWorker: tt:Appearance fail " + exp.ToString());
                return;
            }
            
            try
            {
  
                // Road-vehicle objects get a semicolon-separated text tag and the type RoadAI,
                // while other types get a hexadecimal tag.
                if (type == "WisenetRoadAI Vehicle")
                {
                    customTag = parseXmlObjFFVehicleInfo(rootNode, nsmgr);
                    type = "RoadAI";
                }
                else
                {                
                    // Any type not matched below keeps 0, giving the tag "0".
                    UInt64 customTag_UInt = 0;
                    if (type == "Person")
                    {   
                        customTag_UInt =  parseXmlObjPersonInfo(rootNode, nsmgr);
                    }
                    else if (type == "Vehicle")
                    {                       
                        customTag_UInt = parseXmlObjVehicleInfo(rootNode, nsmgr);
                    }
                    else if (type == "Face")
                    {
                        customTag_UInt = parseXmlObjFaceInfo(rootNode, nsmgr);
                    }
                    else if ((type == "LicensePlate"))
                    {
                        customTag_UInt = parseXmlObjLicensePlateInfo(rootNode, nsmgr);
                    }
                    // Format X gives uppercase hexadecimal without leading zeros, for example 255
                    // becomes "FF".
                    customTag = customTag_UInt.ToString("X");
                }
            }
            catch (Exception exp)
            {
                // Any exception while reading attributes, such as a missing Class/Type node or
                // Likelihood attribute, drops the event, but the box already added stays in the
                // history.
                DebugLog.WriteLine("AICameraServiceWorker: parseXmlObjInfo fail " + exp.ToString());
                return;
            }

            DateTime datetimeNow = System.DateTime.Now;
            // The event time is derived from the time encoded in the image reference, not from the
            // frame time.
            DateTime dateTimeImgRefUtc = GetUtcDateTime(bestShotNode.InnerText);
            DateTime datetimeLocal = GetEventLocalTime(datetimeNow, xmlTimeUtc, dateTimeImgRefUtc);

            DebugLog.WriteLine("AICameraServiceWorker: datetimeLocal:" + datetimeLocal.ToString());
            DebugLog.WriteLine("AICameraServiceWorker: datetimeNow:" + datetimeNow.ToString());

            ObjHitmap32x32 hitmap = new ObjHitmap32x32();
            // Paints every stored box of this object id, including the one just added, into one
            // hitmap.
            foreach (ObjBoundingBox hitBox in lstObjBoundingBox.Where(hitBox => hitBox.ObjectId == objId))
            {
                hitmap.SetBox(hitBox.left, hitBox.top, hitBox.right, hitBox.bottom);
            }         
            

            StringBuilder customTagWithHitmap = new StringBuilder();
            customTagWithHitmap.Append(customTag);
            // Tag layout is the attribute tag, then "**", then the hitmap in Base64.
            customTagWithHitmap.Append("**");
            customTagWithHitmap.Append(hitmap.GetBase64());
            

            // Clearing this object's history after the event means the next best shot of the same
            // id starts a new hitmap.
            lstObjBoundingBox.RemoveAll(x => x.ObjectId == objId);

            DebugLog.WriteLine("AICameraServiceWorker: lstObjBoundingBox cnt:" + lstObjBoundingBox.Count.ToString());

            // The event rectangle uses only the current frame's box, not the accumulated history.
            AnalyticsObject rect = GetRectangle(type, newBox);

            MakeAnalyticsEvent(type, customTagWithHitmap.ToString(), datetimeLocal, datetimeNow, rect, meta);

        }

        /// <summary>
        /// Shifts the current local time by the gap between image time and frame time: if the image
        /// was taken 2 s before the frame, the result is now minus 2 s.
        /// </summary>
        private DateTime GetEventLocalTime(DateTime datetimeNow,  DateTime xmlTimeUtc, DateTime dateTimeImgRefUtc)
        {            
            long datetimeLocalTick = dateTimeImgRefUtc.Ticks - xmlTimeUtc.Ticks;

            return datetimeNow.AddTicks(datetimeLocalTick);
        }

        /// <summary>
        /// Reads milliseconds since the Unix epoch from the image reference: the text after the
        /// last '/', split on '_', third piece, with non-digits removed. For "x/a_b_1500.jpg" this
        /// gives "1500" and a time 1.5 s after the epoch.
        /// </summary>
        private DateTime GetUtcDateTime(string strImgRef)
        {      
            long milliSec = 0;
            DateTime utcDateTime; 
            try
            {                
                string[] splitStr = strImgRef.Split('/');
                string[] timeStr = splitStr[splitStr.Length-1].Split('_');
                string strMilisec = Regex.Replace(timeStr[2], @"\D", "");

                milliSec = Int64.Parse(strMilisec, CultureInfo.InvariantCulture);
                utcDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                utcDateTime = utcDateTime.AddMilliseconds(milliSec);
            }
            catch (Exception exp)
            {
                DebugLog.WriteLine("AICameraServiceWorker: GetUtcDateTime fail " + exp.ToString());
                // On any failure, such as fewer than three '_' pieces, the result is the current
                // local time, not UTC.
                utcDateTime = DateTime.Now;
            }

            return utcDateTime;
        }

        /// <summary>
        /// Packs person attributes into person_v1 and returns its 64-bit encoding; objNode here is
        /// the Appearance node.
        /// </summary>
        private UInt64 parseXmlObjPersonInfo(XmlNode objNode, XmlNamespaceManager nsmgr)
        {
            person_v1 person = new person_v1();

            XmlNode typeNode = objNode.SelectSingleNode("tt:Class/tt:Type", nsmgr);
            string likelihood = typeNode.Attributes["Likelihood"].Value;
            // Likelihood is scaled by ten and truncated, for example 0.87 becomes 8.
            person.Likelihood = (UInt64)(float.Parse(likelihood, CultureInfo.InvariantCulture)*10);

            XmlNode genderNode;
            // Each attribute is looked up first under bd:HumanBody and then under tt:HumanBody,
            // since either parent prefix may appear.
            genderNode = objNode.SelectSingleNode("bd:HumanBody/bd:Gender", nsmgr);
            if (genderNode == null)
            {
                genderNode = objNode.SelectSingleNode("tt:HumanBody/bd:Gender", nsmgr);
            }

            if (genderNode != null)
            {
                string gender = genderNode.InnerText;
                DebugLog.WriteLine("AICameraServiceWorker: person gender:" + gender);
                person.Gender = person.GetGenderIdx(gender);
            }

            XmlNode bagNode;
            bagNode = objNode.SelectSingleNode("bd:HumanBody/bd:Belonging/bd:Bag/bd:Category", nsmgr);
            if (bagNode == null)
            {
                bagNode = objNode.SelectSingleNode("tt:HumanBody/bd:Belonging/bd:Bag/bd:Category", nsmgr);
            }

            if (bagNode != null)
            {
                string bag = bagNode.InnerText;
                DebugLog.WriteLine("AICameraServiceWorker: person bag wear:" + bag);
                // Any bag category present sets the flag to 1; the category text itself is only
                // logged.
                person.Bag = 1;
            }

            XmlNode topColorNode;
            topColorNode = objNode.SelectSingleNode("bd:HumanBody/bd:Clothing/bd:Tops/tt:Color", nsmgr);
            if (topColorNode == null)
            {
                topColorNode = objNode.SelectSingleNode("tt:HumanBody/bd:Clothing/bd:Tops/tt:Color", nsmgr);
            }

            if (topColorNode != null)
            {
                int idx = 0;
                // The first cluster fills UpColor1 and each later one overwrites UpColor2, so with
                // three clusters the third wins; a cluster without ColorString throws and the
                // event is dropped by parseXmlObj's catch.
                foreach (XmlNode colorNode  in topColorNode.SelectNodes("tt:ColorCluster", nsmgr))
                {
                    string strColor = colorNode.SelectSingleNode("tt:ColorString", nsmgr).InnerText;

                    DebugLog.WriteLine("AICameraServiceWorker: person top color:" + strColor);
                    if (idx == 0)
                    {
                        person.UpColor1 = person.GetColorIdx(strColor);
                        ++idx;
                    }
                    else
                    {
                        person.UpColor2 = person.GetColorIdx(strColor);
                    }                    
                }
            }

            XmlNode bottomNode;
            bottomNode = objNode.SelectSingleNode("bd:HumanBody/bd:Clothing/bd:Bottoms/tt:Color", nsmgr);
            if (bottomNode == null)
            {
                bottomNode = objNode.SelectSingleNode("tt:HumanBody/bd:Clothing/bd:Bottoms/tt:Color", nsmgr);
            }

            if (bottomNode != null)
            {
                int idx = 0;
                // Same first-then-last rule as the top colors, applied to LowColor1 and LowColor2.
                foreach (XmlNode colorNode in bottomNode.SelectNodes("tt:ColorCluster", nsmgr))
                {
                    string strColor = colorNode.SelectSingleNode("tt:ColorString", nsmgr).InnerText;

                    DebugLog.WriteLine("AICameraServiceWorker: person bottom color:" + strColor);
                    if (idx == 0)
                    {
                        person.LowColor1 = person.GetColorIdx(strColor);
                        ++idx;
                    }
                    else
                    {
                        person.LowColor2 = person.GetColorIdx(strColor);
                    }
                }
            }

            return person.GetUInt64();
        }

        /// <summary>
        /// Packs vehicle type, colors and likelihood into vehicle_v1 and returns its 64-bit
        /// encoding.
        /// </summary>
        private UInt64 parseXmlObjVehicleInfo(XmlNode objNode, XmlNamespaceManager nsmgr)
        {
            vehicle_v1 vehicle = new vehicle_v1();

            XmlNode typeNode = objNode.SelectSingleNode("tt:Class/tt:Type", nsmgr);
            string likelihood = typeNode.Attributes["Likelihood"].Value;
            vehicle.Likelihood = (UInt64)(float.Parse(likelihood, CultureInfo.InvariantCulture) * 10);

            XmlNode vehicleTypeNode = objNode.SelectSingleNode("tt:VehicleInfo/tt:Type", nsmgr);
            if (vehicleTypeNode != null)
            {
                string strType = vehicleTypeNode.InnerText;
                DebugLog.WriteLine("AICameraServiceWorker: vehicle type:" + strType);
                vehicle.Type = vehicle.GetVehicleTypeIdx(strType);
            }

            XmlNode colorNode;
            colorNode = objNode.SelectSingleNode("tt:VehicleInfo/tt:Color", nsmgr);
            if (colorNode != null)
            {
                int idx = 0;
                foreach (XmlNode node in colorNode.SelectNodes("tt:ColorCluster", nsmgr))
                {
                    XmlNode subNode = node.SelectSingleNode("tt:ColorString", nsmgr);
                    // Unlike the person parser, clusters without ColorString are skipped, and only
                    // a found color advances idx.
                    if (subNode != null)
                    {
                        string color = subNode.InnerText;
                        DebugLog.WriteLine("AICameraServiceWorker: vehicle color:" + color);
                        if (idx == 0)
                        {
                            vehicle.Color1 = vehicle.GetColorIdx(color);
                            ++idx;
                        }
                        else
                        {
                            vehicle.Color2 = vehicle.GetColorIdx(color);
                        }
                    }
                    
                }
            }

            return vehicle.GetUInt64();
        }

        /// <summary>
        /// Packs face gender, age, glasses, mask and likelihood into face_v1, trying fc:HumanFace
        /// first and then tt:HumanFace.
        /// </summary>
        private UInt64 parseXmlObjFaceInfo(XmlNode objNode, XmlNamespaceManager nsmgr)
        {
            face_v1 face = new face_v1();

            XmlNode typeNode = objNode.SelectSingleNode("tt:Class/tt:Type", nsmgr);
            string likelihood = typeNode.Attributes["Likelihood"].Value;
            face.Likelihood = (UInt64)(float.Parse(likelihood, CultureInfo.InvariantCulture) * 10);

            XmlNode genderNode;
            genderNode = objNode.SelectSingleNode("fc:HumanFace/fc:Gender", nsmgr);
            if (genderNode == null)
            {
                genderNode = objNode.SelectSingleNode("tt:HumanFace/fc:Gender", nsmgr);
            }

            if ( genderNode != null)
            {
                string gender = genderNode.InnerText;
                DebugLog.WriteLine("AICameraServiceWorker: face gender:" + gender);
                face.Gender = face.GetGenderIdx(gender);
            }

            XmlNode ageNode;
            ageNode = objNode.SelectSingleNode("fc:HumanFace/fc:AgeType", nsmgr);
            if (ageNode == null)
            {
                ageNode = objNode.SelectSingleNode("tt:HumanFace/fc:AgeType", nsmgr);
            }

            if (ageNode != null)
            {
                string age = ageNode.InnerText;
                DebugLog.WriteLine("AICameraServiceWorker: face age:" + age);
                face.Age = face.GetAgeIdx(age);
            }

            XmlNode glassNode;
            glassNode = objNode.SelectSingleNode("fc:HumanFace/fc:Accessory/fc:Opticals/fc:Wear", nsmgr);
            if (glassNode == null)
            {
                glassNode = objNode.SelectSingleNode("tt:HumanFace/fc:Accessory/fc:Opticals/fc:Wear", nsmgr);
            }

            if (glassNode != null)
            {
                string glass = glassNode.InnerText;
                DebugLog.WriteLine("AICameraServiceWorker: face optical wear:" + glass);
                // Only "True" or "true" gives 1; any other text gives 2, and an absent node leaves
                // the field as face_v1 initialises it.
                if ((glass == "True") || (glass == "true"))
                {
                    face.Glass = 1;
                }
                else
                {
                    face.Glass = 2;
                }

            }

            XmlNode maskNode;
            maskNode = objNode.SelectSingleNode("fc:HumanFace/fc:Accessory/fc:Mask/fc:Wear", nsmgr);
            if (maskNode == null)
            {
                maskNode = objNode.SelectSingleNode("tt:HumanFace/fc:Accessory/fc:Mask/fc:Wear", nsmgr);
            }

            if (maskNode != null)
            {
                string mask = maskNode.InnerText;
                DebugLog.WriteLine("AICameraServiceWorker: face mask wear:" + mask);
                if ((mask == "True") || (mask == "true"))
                {
                    face.Mask = 1;
                }
                else
                {
                    face.Mask = 2;
                }
            }

            return face.GetUInt64();
        }

        /// <summary>
        /// Only the likelihood is read for plates; no plate text is encoded.
        /// </summary>
        private UInt64 parseXmlObjLicensePlateInfo(XmlNode objNode, XmlNamespaceManager nsmgr)
        {
            licenseplate_v1 licensePlate = new licenseplate_v1();

            XmlNode typeNode = objNode.SelectSingleNode("tt:Class/tt:Type", nsmgr);
            string likelihood = typeNode.Attributes["Likelihood"].Value;
            licensePlate.Likelihood = (UInt64)(float.Parse(likelihood, CultureInfo.InvariantCulture) * 10);

            DebugLog.WriteLine("AICameraServiceWorker: LicensePlate");

            return licensePlate.GetUInt64();
        }


        /// <summary>
        /// Builds a tag with one slot per configured XPath, each followed by ';'. With three paths
        /// and the second missing, the result is "a;;c;", so positions stay aligned with the schema
        /// order.
        /// </summary>
        private string parseXmlObjFFVehicleInfo(XmlNode objNode, XmlNamespaceManager nsmgr)
        {
            // Guards against a call before GetFFPath has created the list.
            if (lstFFMetaPath == null) return "";

            XmlNode newNode = null;
            string strMeta = "";
            StringBuilder ffRoadVehicleInfo = new StringBuilder();
            ffRoadVehicleInfo.Clear();
            foreach (string strPath in lstFFMetaPath)
            {
                newNode = objNode.SelectSingleNode(strPath, nsmgr);
                if( newNode != null)
                {
                    strMeta = newNode.InnerText;
                    ffRoadVehicleInfo.Append(strMeta);
                }
                ffRoadVehicleInfo.Append(";");
            }

            return ffRoadVehicleInfo.ToString();
        }

        /// <summary>
        /// Resets the path list on each call, then fills it from RoadAISchema.json in the
        /// application base directory.
        /// </summary>
        public void GetFFPath()
        {
            lstFFMetaPath = new List<string>();

            string strPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RoadAISchema.json");
            var schemaJson = File.ReadAllText(strPath);
            clOpenApp data = JsonConvert.DeserializeObject<clOpenApp>(schemaJson);

            // Paths are taken only when appName matches; otherwise the list stays empty and
            // road-vehicle tags are just "".
            if (data.appName == "FF_RoadWatch")
            {
                foreach (var item in data.items)
                {
                    lstFFMetaPath.Add(item.xPath);
                }
            }

        }

        /// <summary>
        /// Wraps one object into an AnalyticsEvent with a new id and queues it; the header
        /// timestamp is the image-derived local time.
        /// </summary>
        private void MakeAnalyticsEvent(string type, string customTag, DateTime datetimeLocal, DateTime datetimeEnd,  AnalyticsObject rect, string meta)
        {

            // Attributes the event to the camera item passed to InitMetadataSource.
            EventSource source = new VideoOS.Platform.Data.EventSource()
            {
                FQID = _ItemCamera.FQID,
                Name = _ItemCamera.Name
            };

            EventHeader header = new EventHeader()
            {
                ID = Guid.NewGuid(),
                Type = type,
                Timestamp = datetimeLocal,
                Message = "AI Camera Analytics Event",
                Source = source,
                CustomTag = customTag,
            };            

            var ae = new AnalyticsEvent();
            ae.EventHeader = header;
            ae.Location = "Event location";
            ae.Vendor = new Vendor();
            ae.Vendor.Name = "Elmebex";
            ae.ObjectList = new AnalyticsObjectList();
            ae.ObjectList.Add(rect);

            _queueEvent.Enqueue(ae);
        }

        /// <summary>
        /// Builds an analytics object whose polygon traces the box in normalised coordinates, with
        /// a fixed confidence of 0.9.
        /// </summary>
        private AnalyticsObject GetRectangle(string type, ObjBoundingBox newBox)
        {
            AnalyticsObject ao = new AnalyticsObject()
            {
                Name = type,
                AlarmTrigger = true,
                Value = type,
                Confidence = 0.9,
                Description = type
            };

            TPolygon boxPoint = new TPolygon();
            ao.Polygon = boxPoint;

            // Opaque, with red and green at full and blue at zero, giving yellow.
            TColor color = new TColor();
            color.A = 255;
            color.R = 255;
            color.G = 255;
            color.B = 0;
            boxPoint.Color = color;

            PointList points = new PointList();
            TPoint point = new TPoint();

            point.X = newBox.left;
            point.Y = newBox.top;
            points.Add(point);

            point = new TPoint();
            point.X = newBox.right;
            point.Y = newBox.top;
            points.Add(point);

            point = new TPoint();
            point.X = newBox.right;
            point.Y = newBox.bottom;
            points.Add(point);

            point = new TPoint();
            point.X = newBox.left;
            point.Y = newBox.bottom;
            points.Add(point);

            // Repeating the first corner closes the outline, giving five points for four corners.
            point = new TPoint();
            point.X = newBox.left;
            point.Y = newBox.top;
            points.Add(point);

            boxPoint.PointList = points;

            return ao;
        }

        /// <summary>
        /// Sends at most one queued event per call as a Server.NewEventCommand message; an empty
        /// queue does nothing.
        /// </summary>
        public void DoEventSend()
        {
            AnalyticsEvent ae = null;
            if (_queueEvent.TryDequeue(out ae))
            {
                DebugLog.WriteLine("AICameraServiceWorker: AIEventSend type: " + ae.EventHeader.Type);
                EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message("Server.NewEventCommand") { Data = ae });
            }
        }

    }
}
