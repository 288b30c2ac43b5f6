using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// Time ranges kept sorted and merged, so overlapping or touching ranges become one.
    /// </summary>
    public class TimeRangeCollection
    {
        private readonly List<TimeRange> items = new List<TimeRange>();

        public TimeRangeCollection()
        {
        }

        public TimeRangeCollection(DateTime from, DateTime to)
        {
            Add(new TimeRange(from, to));
        }

        public TimeRangeCollection(IEnumerable<TimeRange> ranges)
        {
            foreach (TimeRange range in ranges)
            {
                Add(range);
            }
        }

        public IReadOnlyList<TimeRange> Items => items;

        public bool IsEmpty => items.Count == 0;

        public TimeSpan Duration => new TimeSpan(items.Sum(r => r.Duration.Ticks));

        public void Add(TimeRange range)
        {
            DateTime from = range.From;
            DateTime to = range.To;

            foreach (TimeRange overlapping in items.Where(r => r.From <= to && r.To >= from).ToList())
            {
                from = overlapping.From < from ? overlapping.From : from;
                to = overlapping.To > to ? overlapping.To : to;
                items.Remove(overlapping);
            }

            items.Add(new TimeRange(from, to));
            items.Sort((a, b) => a.From.CompareTo(b.From));
        }

        public bool Contains(DateTime time) => items.Any(r => r.Contains(time));

        public override string ToString() => string.Join(", ", items);
    }
}
