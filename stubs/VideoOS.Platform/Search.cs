// Stand-in for the MIP SDK's search framework of the Smart Client: only what the search agent uses.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform.Search.Results;

namespace VideoOS.Platform.Search
{
    public abstract class SearchAgentPlugin
    {
        public abstract Guid Id { get; protected set; }
        public abstract string Name { get; protected set; }
        public abstract SearchFilterCategory SearchFilterCategory { get; protected set; }
        public abstract SearchDefinition CreateSearchDefinition(SearchScope searchScope);
        public abstract void Init();
        public abstract void Close();
    }

    /// <summary>
    /// The cameras and the time span that the user searches.
    /// </summary>
    public class SearchScope
    {
        public SearchScope(DateTime timeFrom, DateTime timeTo, IEnumerable<Item> items)
        {
            TimeFrom = timeFrom;
            TimeTo = timeTo;
            Items = items;
        }

        public DateTime TimeFrom { get; }
        public DateTime TimeTo { get; }
        public IEnumerable<Item> Items { get; }
    }

    public abstract class SearchDefinition
    {
        protected SearchDefinition(SearchScope searchScope)
        {
            SearchScope = searchScope;
        }

        public SearchScope SearchScope { get; }

        public abstract Task<ICollection<SearchResultData>> SearchAsync(CancellationToken cancellationToken);
    }

    public abstract class SearchFilter
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A filter whose choices the user picks from a list: nothing picked, nothing filtered.
    /// </summary>
    public class ListSelectionSearchFilter : SearchFilter
    {
        public Dictionary<int, string> Items { get; } = new Dictionary<int, string>();
        public List<int> SelectedItems { get; } = new List<int>();
    }

    public abstract class SearchFilterCategory
    {
        protected SearchFilterCategory(string name, Image icon, SearchFilter[] filters)
        {
            Name = name;
            Filters = filters;
        }

        public string Name { get; }
        public SearchFilter[] Filters { get; }
    }

    public abstract class SearchResultData
    {
        /// <summary>
        /// This stub ignores the id; the public class keeps it as the result's Id.
        /// </summary>
        protected SearchResultData(Guid id)
        {
        }

        public Item Item { get; set; }
        public DateTime TriggerTime { get; set; }

        protected abstract Task<ICollection<ResultProperty>> GetPropertiesAsync(CancellationToken token);

        public Task<ICollection<ResultProperty>> GetPropertiesAsync()
        {
            return GetPropertiesAsync(CancellationToken.None);
        }
    }
}

namespace VideoOS.Platform.Search.FilterCategories
{
    public class OtherSearchFilterCategory : SearchFilterCategory
    {
        public OtherSearchFilterCategory(string name, Image icon, SearchFilter[] filters) : base(name, icon, filters)
        {
        }
    }
}

namespace VideoOS.Platform.Search.Results
{
    public class ResultProperty
    {
        public ResultProperty(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }
}
