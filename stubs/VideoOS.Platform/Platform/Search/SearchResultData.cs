// Stand-in for the VMS SDK (VideoOS.*): the base of one search result (what, where, when). See the README.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform.Search.Results;

namespace VideoOS.Platform.Search
{
    public abstract class SearchResultData
    {
        protected SearchResultData(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }
        public string Title { get; set; }
        public Item Item { get; set; }
        public ICollection<Item> RelatedItems { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime TriggerTime { get; set; }
        public DateTime EndTime { get; set; }

        private Task<ICollection<ResultProperty>> properties;

        /// <summary>The result's properties, asked of the result once and kept.</summary>
        public Task<ICollection<ResultProperty>> GetCachedPropertiesAsync(CancellationToken token)
        {
            return properties ?? (properties = GetPropertiesAsync(token));
        }

        protected virtual Task<ICollection<ResultProperty>> GetPropertiesAsync(CancellationToken token)
        {
            return Task.FromResult((ICollection<ResultProperty>)new List<ResultProperty>());
        }

        [Obsolete]
        protected virtual Task<ICollection<BoundingShape>> GetBoundingShapesAsync(CancellationToken token)
        {
            return Task.FromResult((ICollection<BoundingShape>)new List<BoundingShape>());
        }

        protected virtual Task<ICollection<BoundingShape>> GetBoundingShapesAsync(DateTime time, CancellationToken token)
        {
            return Task.FromResult((ICollection<BoundingShape>)new List<BoundingShape>());
        }
    }
}
