// Stand-in for the XProtect servers and Smart Client: loads the plug-ins as they do.
//   server                      runs AICameraServerDefinition and its service background plug-ins
//                               until Enter or the end of input
//   search FROM TO [FILTER=CHOICE,CHOICE ...]
//                               loads VehicleSearchAgentPlugin, runs one search over the site's
//                               cameras and prints each result
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AICameraServerPlugIn;
using AISearchVehicle.SearchAgent;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Results;

namespace XProtectHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "server")
            {
                RunServer();
                return 0;
            }
            if (args.Length >= 3 && args[0] == "search")
            {
                RunSearch(DateTime.Parse(args[1]), DateTime.Parse(args[2]), args.Skip(3));
                return 0;
            }
            Console.Error.WriteLine("usage: XProtectHost server | search FROM TO [FILTER=CHOICE,CHOICE ...]");
            return 2;
        }

        static void RunServer()
        {
            AICameraServerDefinition definition = new AICameraServerDefinition();
            definition.Init();
            Console.WriteLine("{0}, {1}, {2}", definition.Name, definition.Manufacturer, definition.VersionString);
            List<BackgroundPlugin> plugins = definition.BackgroundPlugins.Where(p => p.TargetEnvironments.Contains(EnvironmentType.Service)).ToList();
            foreach (BackgroundPlugin plugin in plugins)
            {
                plugin.Init();
            }
            Console.ReadLine();
            foreach (BackgroundPlugin plugin in plugins)
            {
                plugin.Close();
            }
            definition.Close();
        }

        static void RunSearch(DateTime from, DateTime to, IEnumerable<string> choices)
        {
            VehicleSearchAgentPlugin agent = new VehicleSearchAgentPlugin();
            agent.Init();
            List<ListSelectionSearchFilter> filters = agent.SearchFilterCategory.Filters.OfType<ListSelectionSearchFilter>().ToList();
            Console.WriteLine(agent.SearchFilterCategory.Name);
            foreach (ListSelectionSearchFilter filter in filters)
            {
                Console.WriteLine("  {0}: {1}", filter.Name, string.Join(", ", filter.Items.Values));
            }
            foreach (string[] choice in choices.Select(c => c.Split('=')))
            {
                ListSelectionSearchFilter filter = filters.First(f => string.Equals(f.Name, choice[0], StringComparison.OrdinalIgnoreCase));
                foreach (string value in choice[1].Split(','))
                {
                    filter.SelectedItems.Add(filter.Items.First(i => string.Equals(i.Value, value, StringComparison.OrdinalIgnoreCase)).Key);
                }
            }

            SearchDefinition search = agent.CreateSearchDefinition(new SearchScope(from, to, Configuration.Instance.GetItems()));
            foreach (SearchResultData result in search.SearchAsync(CancellationToken.None).Result)
            {
                Console.WriteLine("{0}  {1:yyyy-MM-dd HH:mm:ss.fff}", result.Item.Name, result.TriggerTime);
                foreach (ResultProperty property in result.GetPropertiesAsync().Result)
                {
                    Console.WriteLine("  {0}: {1}", property.Name, property.Value);
                }
            }
            agent.Close();
        }
    }
}
