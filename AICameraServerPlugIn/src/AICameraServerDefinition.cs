using System;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using System.Collections.Generic;

namespace AICameraServerPlugIn
{
    public class AICameraServerDefinition : PluginDefinition
    {
        /// <summary>
        /// Returned by Id; the host uses this value to identify the plug-in, so it must stay fixed
        /// and unique.
        /// </summary>
        internal static Guid AICameraServerPluginId = new Guid("12727e94-bc52-496b-b266-3178478a7153");
        internal static Guid AICameraServerKind = new Guid("acb95722-6b92-470f-b155-1281a880a4a5");
        /// <summary>
        /// Returned by the background plugin's Id, so it must differ from the plug-in and kind
        /// GUIDs.
        /// </summary>
        internal static Guid AICameraServerBackgroundPlugin = new Guid("13e1b2a3-5830-49a1-951a-cf2e586612a5");
        /// <summary>
        /// Filled by Init and emptied by Close; BackgroundPlugins hands out this same list
        /// instance, so it is empty before Init and after Close.
        /// </summary>
        private List<BackgroundPlugin> _backgroundPlugins = new List<BackgroundPlugin>();

        internal static System.Drawing.Image TreeNodeImage
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// This method will be called once by VideoOS/Recording Server before any other methods of the plugin will be called.
        /// Add code to initialize the plugin.
        /// </summary>
        public override void Init()
        {
            // Init is called once, so exactly one background plugin is registered per load.
            _backgroundPlugins.Add(new AICameraServerPlugIn.Background.AICameraServerBackgroundPlugin());
        }

        /// <summary>
        /// This method will be called when the VideoOS/Recording Server is exiting.
        /// Add code to close any resources or exit any threads.
        /// </summary>
        public override void Close()
        {
            _backgroundPlugins.Clear();
        }

        /// <summary>
        /// A GUID that uniquely identifies the plug-in.
        /// </summary>
        public override System.Guid Id
        {
            get
            {
                return AICameraServerPluginId;
            }
        }

        /// <summary>
        /// If this plug-in requires more plug-ins to work, add references to those classes here.
        /// </summary>
        public override Guid SharedNodeId
        {
            get
            {
                // Guid.Empty means this plug-in shares no node with another plug-in.
                return Guid.Empty;
            }
        }

        /// <summary>
        /// The string to be displayed in the SmartClient plug-ins configuration dialog.
        /// </summary>
        public override string Name
        {
            get
            {
                return "AICameraServer";
            }
        }

        /// <summary>
        /// The company name to be displayed in the SmartClient plug-ins configuration dialog.
        /// </summary>
        public override string Manufacturer
        {
            get
            {
                return "Elmebex Velnelor";
            }
        }

        /// <summary>
        /// The version number to be displayed in the SmartClient plug-ins configuration dialog.
        /// </summary>
        public override string VersionString
        {
            get
            {
                // The first six characters of BuildDate are appended after "1.0.5_", so a
                // BuildDate starting "ABCDEF" gives "1.0.5_ABCDEF". Substring throws if BuildDate
                // has fewer than six characters.
                return "1.0.5_" + Properties.Resources.BuildDate.Substring(0, 6);
            }
        }

        /// <summary>
        /// If the SmartClient plug-in supplies an icon for the SmartClient plug-in configuration dialog,
        /// make it accessible here.
        /// </summary>
        public override System.Drawing.Image Icon
        {
            get { return null; }
        }

        /// <summary>
        /// Return true to make the SmartClient plug-in configuration dialog panel occupy the entire tab space.
        /// </summary>
        public override bool UserControlFillEntirePanel
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// If the plugin has configured background plugins, return their definitions here.
        /// </summary>
        public override List<BackgroundPlugin> BackgroundPlugins
        {
            get
            {
                // This is the live list, not a copy, so changes made later by Init or Close show
                // through it.
                return (_backgroundPlugins);
            }
        }
    }
}
