using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// One object a metadata producer tracked: when it was seen (UTC), its best view (highlight),
    /// its class, where it went, its colours per part, its speed and further values by name (e.g.
    /// "LicensePlateInfo").
    /// </summary>
    public class VideoObject
    {
        private readonly IDictionary<string, List<object>> values;

        public VideoObject(SourceObjectId id, DateTime startTimeUtc, DateTime endTimeUtc, DateTime highlightTimeUtc,
            ObjectClassType objectClassType, ObjectTrackingInfo objectTrackingInfo, IReadOnlyDictionary<ObjectColor, ColorDescriptor> colorDescriptors,
            AbsoluteMovement absoluteMovement = null, IDictionary<string, List<object>> values = null)
        {
            Id = id;
            StartTimeUtc = startTimeUtc;
            EndTimeUtc = endTimeUtc;
            HighlightTimeUtc = highlightTimeUtc;
            ObjectClassType = objectClassType;
            ObjectTrackingInfo = objectTrackingInfo;
            ColorDescriptors = colorDescriptors ?? new Dictionary<ObjectColor, ColorDescriptor>();
            AbsoluteMovement = absoluteMovement;
            this.values = values ?? new Dictionary<string, List<object>>();
        }

        public SourceObjectId Id { get; }

        public DateTime StartTimeUtc { get; }

        public DateTime EndTimeUtc { get; }

        public DateTime HighlightTimeUtc { get; }

        public TimeSpan Duration => EndTimeUtc - StartTimeUtc;

        public ObjectClassType ObjectClassType { get; }

        public ObjectTrackingInfo ObjectTrackingInfo { get; }

        public IReadOnlyDictionary<ObjectColor, ColorDescriptor> ColorDescriptors { get; }

        public AbsoluteMovement AbsoluteMovement { get; }

        /// <summary>
        /// The colour of the part; Any gives the first colour the object has. False when there is
        /// none (color is then Unknown).
        /// </summary>
        public bool TryGetColor(ObjectColor part, out KnownColor color)
        {
            ColorDescriptor descriptor = part == ObjectColor.Any
                ? ColorDescriptors.Values.FirstOrDefault()
                : ColorDescriptors.TryGetValue(part, out ColorDescriptor found) ? found : null;
            color = descriptor?.KnownColor?.Value ?? KnownColor.Unknown;
            return descriptor != null;
        }

        /// <summary>
        /// Every value stored under the name that is of the type, in the order seen.
        /// </summary>
        public List<T> GetAllValues<T>(string name)
        {
            return values.TryGetValue(name, out List<object> list) ? list.OfType<T>().ToList() : new List<T>();
        }
    }
}
