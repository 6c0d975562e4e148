/*
 * Turns one vehicle search hit, stored as numeric codes for type, two colors and a likelihood,
 * into localized display properties. The search code sets the public fields after construction.
 * GetPropertiesAsync then maps each code through the shared Language lookup and returns three
 * name/value pairs: type, combined color and likelihood. Unknown codes show as a dash rather than
 * failing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using CommonLibrary;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Results;

namespace AISearchVehicle.SearchAgent
{
    public class AISearchVehicleResultData : SearchResultData
    {
        /// <summary>
        /// Vehicle type code: 1 to 5 select the car, bus, truck, motorcycle and bicycle texts, and
        /// any other value shows as a dash.
        /// </summary>
        public ulong Type;
        /// <summary>
        /// Primary and secondary color codes share one scale, 1 to 9, which selects black, gray,
        /// white, red, orange, yellow, green, blue or purple.
        /// </summary>
        public ulong Color1;
        public ulong Color2;
        /// <summary>
        /// Likelihood in tenths, shown divided by 10.
        /// </summary>
        public ulong Likelihood;
        private Language languageInstance;
        public AISearchVehicleResultData(Guid id) : base(id)
        {
            // The language object is fetched once here and used for every text lookup in
            // GetPropertiesAsync.
            this.languageInstance = Language.GetInstance();
        }
        /// <summary>
        /// Builds every property synchronously and returns an already completed task.
        /// </summary>
        protected override Task<ICollection<ResultProperty>> GetPropertiesAsync(CancellationToken token)
        {
            Collection<ResultProperty> properties = new Collection<ResultProperty>();

            string vehicleType = "";
            switch(Type)
            {
                case 1:
                    vehicleType = this.languageInstance.GetText("IDS_CMS_CAR");
                    break;
                case 2:
                    vehicleType = this.languageInstance.GetText("IDS_CMS_BUS");
                    break;
                case 3:
                    vehicleType = this.languageInstance.GetText("IDS_CMS_TRUCK");
                    break;
                case 4:
                    vehicleType = this.languageInstance.GetText("IDS_CMS_MOTORCYCLE");
                    break;
                case 5:
                    vehicleType = this.languageInstance.GetText("IDS_CMS_BICYCLE");
                    break;
                default:
                    vehicleType = "-";
                    break;
            }
            ResultProperty property_VehicleType = new ResultProperty(this.languageInstance.GetText("IDS_CMS_TYPE2"), vehicleType);
            properties.Add(property_VehicleType);

            string vehicleColor1 = "";
            // An unknown primary color gives a dash, so vehicleColor1 is never empty after this
            // switch.
            switch (Color1)
            {
                case 1:
                    vehicleColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_BLACK");
                    break;
                case 2:
                    vehicleColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_GRAY");
                    break;
                case 3:
                    vehicleColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_WHITE");
                    break;
                case 4:
                    vehicleColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_RED");
                    break;
                case 5:
                    vehicleColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_ORANGE");
                    break;
                case 6:
                    vehicleColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_YELLOW");
                    break;
                case 7:
                    vehicleColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_GREEN");
                    break;
                case 8:
                    vehicleColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_BLUE");
                    break;
                case 9:
                    vehicleColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_PURPLE");
                    break;
                default:
                    vehicleColor1 = "-";
                    break;
            }

            string vehicleColor2 = "";
            switch (Color2)
            {
                case 1:
                    vehicleColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_BLACK");
                    break;
                case 2:
                    vehicleColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_GRAY");
                    break;
                case 3:
                    vehicleColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_WHITE");
                    break;
                case 4:
                    vehicleColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_RED");
                    break;
                case 5:
                    vehicleColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_ORANGE");
                    break;
                case 6:
                    vehicleColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_YELLOW");
                    break;
                case 7:
                    vehicleColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_GREEN");
                    break;
                case 8:
                    vehicleColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_BLUE");
                    break;
                case 9:
                    vehicleColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_PURPLE");
                    break;
                // An unknown secondary color leaves vehicleColor2 empty, which drops it from the
                // combined text below.
                default:
                    break;
            }
            // Because vehicleColor1 is always set, this only tests whether Color2 was known.
            // Color1 4 with Color2 8 gives the red and blue texts joined by a comma, Color1 4 with
            // Color2 0 gives red alone, and Color1 0 with Color2 8 gives a dash, a comma, then
            // blue.
            if (vehicleColor1 != "" && vehicleColor2 != "")
            {
                vehicleColor1 = vehicleColor1 + ", " + vehicleColor2;
            }
            ResultProperty property_VehicleColor = new ResultProperty(this.languageInstance.GetText("IDS_CMS_COLOR_COLOR"), vehicleColor1);
            properties.Add(property_VehicleColor);

            // Scales tenths to a decimal, e.g. 875 becomes 87.5. ToString formats with the current
            // culture, so the decimal separator can differ.
            float fLikelihood = Likelihood / 10.0f;
            // The label is a fixed English string, unlike the other property names, which are
            // localized.
            ResultProperty property_Likelihood = new ResultProperty("Likelihood", fLikelihood.ToString());
            properties.Add(property_Likelihood);

            return Task.FromResult<ICollection<ResultProperty>>(properties);
        }
    }
}
