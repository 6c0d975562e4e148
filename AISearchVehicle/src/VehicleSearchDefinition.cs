using AICameraServerPlugIn;
using CommonLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Search;

namespace AISearchVehicle.SearchAgent
{
    public class VehicleSearchDefinition : SearchDefinition
    {
        // The choices are numbered as vehicle_v1 encodes them.
        public static ListSelectionSearchFilter VehicleTypeFilter = CreateFilter("IDS_CMS_TYPE2",
            "IDS_CMS_CAR", "IDS_CMS_BUS", "IDS_CMS_TRUCK", "IDS_CMS_MOTORCYCLE", "IDS_CMS_BICYCLE");
        public static ListSelectionSearchFilter VehicleColorFilter = CreateFilter("IDS_CMS_COLOR_COLOR",
            "IDS_CMS_COLOR_BLACK", "IDS_CMS_COLOR_GRAY", "IDS_CMS_COLOR_WHITE", "IDS_CMS_COLOR_RED", "IDS_CMS_COLOR_ORANGE",
            "IDS_CMS_COLOR_YELLOW", "IDS_CMS_COLOR_GREEN", "IDS_CMS_COLOR_BLUE", "IDS_CMS_COLOR_PURPLE");

        public VehicleSearchDefinition(SearchScope searchScope) : base(searchScope)
        {
        }

        private static ListSelectionSearchFilter CreateFilter(string nameId, params string[] choiceIds)
        {
            ListSelectionSearchFilter filter = new ListSelectionSearchFilter() { Name = Language.GetInstance().GetText(nameId) };
            for (int i = 0; i < choiceIds.Length; i++)
            {
                // Keys start at 1, so choice i gets key i + 1; IDS_CMS_BUS is 2, matching
                // vehicle_v1's type code.
                filter.Items.Add(i + 1, Language.GetInstance().GetText(choiceIds[i]));
            }
            return filter;
        }

        private static bool IsSelected(ListSelectionSearchFilter filter, ulong value)
        {
            // An empty selection lets every value pass. The cast matches the filter's int keys.
            return filter.SelectedItems.Count == 0 || filter.SelectedItems.Contains((int)value);
        }

        /// <summary>
        /// The Vehicle events of the scope's cameras and time span whose type and first or second colour are selected.
        /// </summary>
        public override Task<ICollection<SearchResultData>> SearchAsync(CancellationToken cancellationToken)
        {
            ICollection<SearchResultData> results = new List<SearchResultData>();
            // Every recorded event is read on each search and filtered here.
            foreach (EventHeader header in EventServer.GetEvents())
            {
                // Cameras are matched by ObjectId alone.
                Item camera = SearchScope.Items.FirstOrDefault(item => item.FQID.ObjectId == header.Source.FQID.ObjectId);
                // Both ends of the time span are inclusive.
                if (header.Type != "Vehicle" || camera == null || header.Timestamp < SearchScope.TimeFrom || header.Timestamp > SearchScope.TimeTo)
                {
                    continue;
                }

                vehicle_v1 vehicle = new vehicle_v1();
                // CustomTag must start with up to 16 hex digits followed by "**", e.g. "1A**..."
                // gives 26. Otherwise this throws and the whole search fails.
                vehicle.SetUInt64(Convert.ToUInt64(header.CustomTag.Substring(0, header.CustomTag.IndexOf("**")), 16));
                // The type must be selected, and either colour may satisfy the colour filter.
                // Example: selecting Red matches Color1 Black with Color2 Red.
                if (IsSelected(VehicleTypeFilter, vehicle.Type) && (IsSelected(VehicleColorFilter, vehicle.Color1) || IsSelected(VehicleColorFilter, vehicle.Color2)))
                {
                    // The event's ID becomes the result's ID.
                    results.Add(new AISearchVehicleResultData(header.ID)
                    {
                        Type = vehicle.Type,
                        Color1 = vehicle.Color1,
                        Color2 = vehicle.Color2,
                        Likelihood = vehicle.Likelihood,
                        Item = camera,
                        TriggerTime = header.Timestamp
                    });
                }
            }
            return Task.FromResult(results);
        }
    }
}
