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
        public ulong Type;
        public ulong Color1;
        public ulong Color2;
        public ulong Likelihood;
        private Language languageInstance;
        public AISearchVehicleResultData(Guid id) : base(id)
        {
            this.languageInstance = Language.GetInstance();
        }
        protected override Task<ICollection<ResultProperty>> GetPropertiesAsync(CancellationToken token)
        {
            Collection<ResultProperty> properties = new Collection<ResultProperty>();

            string vehiceType = "";
            switch(Type)
            {
                case 1:
                    vehiceType = this.languageInstance.GetText("IDS_CMS_CAR");
                    break;
                case 2:
                    vehiceType = this.languageInstance.GetText("IDS_CMS_BUS");
                    break;
                case 3:
                    vehiceType = this.languageInstance.GetText("IDS_CMS_TRUCK");
                    break;
                case 4:
                    vehiceType = this.languageInstance.GetText("IDS_CMS_MOTORCYCLE");
                    break;
                case 5:
                    vehiceType = this.languageInstance.GetText("IDS_CMS_BICYCLE");
                    break;
                default:
                    vehiceType = "-";
                    break;
            }
            ResultProperty property_VehiceType = new ResultProperty(this.languageInstance.GetText("IDS_CMS_TYPE2"), vehiceType);
            properties.Add(property_VehiceType);

            string vehiceColor1 = "";
            switch (Color1)
            {
                case 1:
                    vehiceColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_BLACK");
                    break;
                case 2:
                    vehiceColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_GRAY");
                    break;
                case 3:
                    vehiceColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_WHITE");
                    break;
                case 4:
                    vehiceColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_RED");
                    break;
                case 5:
                    vehiceColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_ORANGE");
                    break;
                case 6:
                    vehiceColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_YELLOW");
                    break;
                case 7:
                    vehiceColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_GREEN");
                    break;
                case 8:
                    vehiceColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_BLUE");
                    break;
                case 9:
                    vehiceColor1 = this.languageInstance.GetText("IDS_CMS_COLOR_PURPLE");
                    break;
                default:
                    vehiceColor1 = "-";
                    break;
            }

            string vehiceColor2 = "";
            switch (Color2)
            {
                case 1:
                    vehiceColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_BLACK");
                    break;
                case 2:
                    vehiceColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_GRAY");
                    break;
                case 3:
                    vehiceColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_WHITE");
                    break;
                case 4:
                    vehiceColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_RED");
                    break;
                case 5:
                    vehiceColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_ORANGE");
                    break;
                case 6:
                    vehiceColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_YELLOW");
                    break;
                case 7:
                    vehiceColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_GREEN");
                    break;
                case 8:
                    vehiceColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_BLUE");
                    break;
                case 9:
                    vehiceColor2 = this.languageInstance.GetText("IDS_CMS_COLOR_PURPLE");
                    break;
                default:
                    break;
            }
            if (vehiceColor1 != "" && vehiceColor2 != "")
            {
                vehiceColor1 = vehiceColor1 + ", " + vehiceColor2;
            }
            ResultProperty property_VehiceColor = new ResultProperty(this.languageInstance.GetText("IDS_CMS_COLOR_COLOR"), vehiceColor1);
            properties.Add(property_VehiceColor);

            float fLikelihood = float.Parse(Likelihood.ToString()) / 10.0f;
            ResultProperty property_Likelihood = new ResultProperty("Likelihood", fLikelihood.ToString());
            properties.Add(property_Likelihood);

            return Task.FromResult<ICollection<ResultProperty>>(properties);
        }
    }
}
