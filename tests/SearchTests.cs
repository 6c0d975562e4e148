/*
 * Covers the search side end to end. A worker turns one packet (a car, a truck, a motorcycle and a
 * human) into events for Cam1. The vehicle search agent then has to return the matching vehicles
 * for different type and colour selections and time windows. A second test checks the type, colour
 * and likelihood texts of a result built directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using AISearchVehicle.SearchAgent;
using CommonLibrary;
using VideoOS.Platform;
using VideoOS.Platform.Search;
using Xunit;

namespace Tests
{
    public class SearchTests
    {
        private static List<AISearchVehicleResultData> Search(SearchAgentPlugin agent, DateTime from, DateTime to, int[] types, int[] colors)
        {
            // The filters are taken by position, the first as the type list and the second as the
            // colour list; Cast throws if any filter is not a list selection. Both selections are
            // cleared because the same agent is reused for several searches.
            ListSelectionSearchFilter[] filters = agent.SearchFilterCategory.Filters.Cast<ListSelectionSearchFilter>().ToArray();
            filters[0].SelectedItems.Clear();
            filters[0].SelectedItems.AddRange(types);
            filters[1].SelectedItems.Clear();
            filters[1].SelectedItems.AddRange(colors);
            SearchDefinition search = agent.CreateSearchDefinition(new SearchScope(from, to, Configuration.Instance.GetItems()));
            return search.SearchAsync(CancellationToken.None).Result.Cast<AISearchVehicleResultData>().ToList();
        }

        [Fact]
        public void SearchFindsTheSelectedVehiclesTheWorkerSent()
        {
            DateTime frame = DateTime.UtcNow;
            TestSite.RunWorker(TestSite.Packet(frame,
                TestSite.Vehicle(1, "Car", "Red,White", frame),
                TestSite.Vehicle(2, "Truck", "Blue", frame),
                TestSite.Vehicle(3, "Motorcycle", "", frame),
                TestSite.Obj(4, TestSite.SmallBox, "Human", "", frame)));
            VehicleSearchAgentPlugin agent = new VehicleSearchAgentPlugin();
            agent.Init();
            DateTime from = DateTime.Now.AddHours(-1), to = DateTime.Now.AddHours(1);

            Assert.Equal("Vehicle", agent.SearchFilterCategory.Name);
            // With nothing selected, nothing is filtered: the three vehicles come back, and the
            // Human object gives no result.
            Assert.Equal(new ulong[] { 1, 3, 4 }, Search(agent, from, to, new int[0], new int[0]).Select(r => r.Type));
            Assert.Equal(new ulong[] { 1 }, Search(agent, from, to, new[] { 1 }, new int[0]).Select(r => r.Type));
            // Colour 8 is Blue (see Properties(4, 8, 0) below), and only the truck is blue, so the
            // single result has the truck's type 3.
            Assert.Equal(new ulong[] { 3 }, Search(agent, from, to, new int[0], new[] { 8 }).Select(r => r.Type));
            // White is the car's second colour.
            Assert.Equal(new ulong[] { 1 }, Search(agent, from, to, new[] { 1, 3 }, new[] { 3 }).Select(r => r.Type));
            // Moving the window back one day leaves the frame, sent just now, outside it, so no
            // event matches.
            Assert.Empty(Search(agent, from.AddDays(-1), to.AddDays(-1), new int[0], new int[0]));
            AISearchVehicleResultData car = Search(agent, from, to, new[] { 1 }, new int[0]).Single();
            // Red and White come back as 4 and 3, in packet order (Properties(1, 4, 3) shows them
            // as "Red, White"). The packet's Likelihood of 0.5 is expected as 5, the same tenths
            // that show a stored 7 as 0.7.
            Assert.Equal(new ulong[] { 4, 3, 5 }, new[] { car.Color1, car.Color2, car.Likelihood });
            // The result carries the camera item from the search scope, and TestSite's only camera
            // is Cam1.
            Assert.Equal("Cam1", car.Item.Name);
            agent.Close();
        }

        private static string[] Properties(ulong type, ulong color1, ulong color2)
        {
            // The result is built directly, with no search or worker, so only the mapping of codes
            // to texts is tested.
            AISearchVehicleResultData result = new AISearchVehicleResultData(Guid.NewGuid()) { Type = type, Color1 = color1, Color2 = color2, Likelihood = 7 };
            return result.GetPropertiesAsync().Result.Select(p => p.Name + ": " + p.Value).ToArray();
        }

        [Fact]
        public void ResultShowsTypeColoursAndLikelihoodInTheUsersLanguage()
        {
            // The Language instance is one per process, so the finally block must put the default
            // back or later tests would run under de-DE.
            Language.GetInstance().SetLanguage(new CultureInfo("de-DE"));
            try
            {
                Assert.Equal(new[] { "Type: Car", "Color: Red, White", "Likelihood: 0.7" }, Properties(1, 4, 3));
                // A second colour of 0 adds nothing to the colour text, and Take(2) leaves out the
                // likelihood line.
                Assert.Equal(new[] { "Type: Motorcycle", "Color: Blue" }, Properties(4, 8, 0).Take(2));
                // Codes of 0 for the type and both colours show as "-".
                Assert.Equal(new[] { "Type: -", "Color: -" }, Properties(0, 0, 0).Take(2));
            }
            finally
            {
                Language.GetInstance().InitLanguage();
            }
        }
    }
}
