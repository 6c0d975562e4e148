using System.Collections.Generic;

namespace AICameraServiceWorker
{
    /// <summary>
    /// RoadAISchema.json: the application and the xPaths of its values.
    /// </summary>
    class clOpenApp
    {
        public string appName;
        /// <summary>
        /// One entry, with its xPath, for each value of the application.
        /// </summary>
        public List<clOpenAppItem> items;
    }

    class clOpenAppItem
    {
        public string xPath;
    }
}
