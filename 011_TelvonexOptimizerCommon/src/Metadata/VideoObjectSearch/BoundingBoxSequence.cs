using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// The boxes of one object over time, oldest first.
    /// </summary>
    public class BoundingBoxSequence
    {
        private readonly List<KeyValuePair<DateTime, Rectangle>> boxes = new List<KeyValuePair<DateTime, Rectangle>>();

        public int Count => boxes.Count;

        public void Add(DateTime timeUtc, Rectangle box)
        {
            boxes.Add(new KeyValuePair<DateTime, Rectangle>(timeUtc, box));
            boxes.Sort((a, b) => a.Key.CompareTo(b.Key));
        }

        /// <summary>
        /// The first box seen within the tolerance of the time, or null.
        /// </summary>
        public Rectangle GetFirstOrDefaultFromTime(DateTime timeUtc, TimeSpan tolerance)
        {
            return boxes.FirstOrDefault(b => (b.Key - timeUtc).Duration() <= tolerance).Value;
        }

        public IEnumerable<Rectangle> GetEnumerable() => boxes.Select(b => b.Value);

        public static BoundingBoxSequence operator +(BoundingBoxSequence a, BoundingBoxSequence b)
        {
            var sequence = new BoundingBoxSequence();
            foreach (KeyValuePair<DateTime, Rectangle> box in a.boxes.Concat(b.boxes))
            {
                sequence.Add(box.Key, box.Value);
            }

            return sequence;
        }
    }
}
