using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// The source or data part of an event: its simple items in document order.
    /// </summary>
    public class SimpleItemList
    {
        public List<SimpleItem> Items { get; } = new List<SimpleItem>();
    }
}
