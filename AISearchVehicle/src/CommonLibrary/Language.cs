using System.Globalization;
using System.Resources;

namespace CommonLibrary
{
    /// <summary>
    /// The texts of the user interface, by id, in the user's language (English where no other is given).
    /// </summary>
    public class Language
    {
        /// <summary>
        /// One instance per process, so SetLanguage changes the texts of every caller.
        /// </summary>
        private static readonly Language instance = new Language();
        private readonly ResourceManager resourceManager = new ResourceManager("CommonLibrary.Language", typeof(Language).Assembly);
        /// <summary>
        /// InvariantCulture makes ResourceManager read the neutral resources.
        /// </summary>
        private CultureInfo culture = CultureInfo.InvariantCulture;

        public static Language GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Back to the default language, English.
        /// </summary>
        public void InitLanguage()
        {
            culture = CultureInfo.InvariantCulture;
        }

        public void SetLanguage(CultureInfo cultureInfo)
        {
            culture = cultureInfo;
        }

        public string GetText(string id)
        {
            // Gives null for an id with no entry. A culture that lacks an id falls back to the
            // neutral resources.
            return resourceManager.GetString(id, culture);
        }
    }
}
