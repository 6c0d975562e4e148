/*
 * Registers the vehicle search agent. It supplies a fixed identity, a filter category holding the
 * vehicle type and color filters, and a new VehicleSearchDefinition for each search scope.
 */
using CommonLibrary;
using System;
using System.Threading;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;
using AISearchVehicle.Properties;

namespace AISearchVehicle.SearchAgent
{
    public class VehicleSearchAgentPlugin : SearchAgentPlugin
    {
        public override Guid Id { get; protected set; } = new Guid("b52ef9ae-b316-4926-91cc-701f8f5040e3");

        public override string Name { get; protected set; } = "VehicleSearchAgentPlugin";

        public override SearchFilterCategory SearchFilterCategory { get; protected set; }

        private bool _initialized;
        public override SearchDefinition CreateSearchDefinition(SearchScope searchScope)
        {
            return new VehicleSearchDefinition(searchScope);
        }

        public override void Init()
        {
            // Language setup runs on every Init, before the guard, so the current UI culture is
            // applied each time. The category below is built only once and keeps the text from the
            // first call.
            Language.GetInstance().InitLanguage();
            Language.GetInstance().SetLanguage(Thread.CurrentThread.CurrentUICulture);
            if (_initialized)
                return;

            var icon = Resource1.icon_vehicle;

            SearchFilterCategory = new OtherSearchFilterCategory(Language.GetInstance().GetText("IDS_CMS_VEHICLE"), icon, new SearchFilter[] { VehicleSearchDefinition.VehicleTypeFilter, VehicleSearchDefinition.VehicleColorFilter });
            _initialized = true;
        }

        public override void Close()
        {
            if (!_initialized)
                return;
        }
    }
}
