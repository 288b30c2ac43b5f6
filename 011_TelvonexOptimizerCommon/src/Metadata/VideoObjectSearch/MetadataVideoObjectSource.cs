using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata.Analytics;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// Makes video objects from the analytics frames (scene descriptions) of the recorded metadata:
    /// each Frame's Objects, by ObjectId and the frame's Source (the producer), with their
    /// BoundingBox (-1 to 1, y up), Class/Type and VehicleInfo/Type candidates, ColorCluster colours
    /// (of the object, or under Upper/Lower of its clothing), LicensePlateInfo and Speed (m/s). The
    /// objects of a device are raised together once its metadata has been read.
    /// </summary>
    [Localizable(false)]
    public class MetadataVideoObjectSource : IVideoObjectSource
    {
        public const string ConsolidatedMetadataSource = "AnalyticsObjectDescription";

        private static readonly Dictionary<KnownColor, int[]> Palette = new Dictionary<KnownColor, int[]>
        {
            { KnownColor.White, new[] { 255, 255, 255 } },
            { KnownColor.Black, new[] { 0, 0, 0 } },
            { KnownColor.Gray, new[] { 128, 128, 128 } },
            { KnownColor.Red, new[] { 200, 30, 30 } },
            { KnownColor.Blue, new[] { 30, 60, 200 } },
            { KnownColor.Green, new[] { 30, 160, 60 } },
            { KnownColor.Yellow, new[] { 230, 210, 40 } },
            { KnownColor.Beige, new[] { 220, 200, 160 } }
        };

        private readonly IMetadataReader metadataReader;

        public MetadataVideoObjectSource(IMetadataReader metadataReader)
        {
            this.metadataReader = metadataReader;
        }

        public event EventHandler<VideoObjectsFoundEventArgs> OnObjectsFound;

        public async Task<SearchReport> StartAsync(SearchParameters searchParameters, CancellationToken ct = default)
        {
            var report = new SearchReport(searchParameters.DeviceParameters.Select(d => d.Device));
            var tracks = new Dictionary<SourceObjectId, Track>();
            bool parseErrorLogged = false;

            EventHandler<MetadataEventArgs> onMetadata = (sender, e) =>
            {
                try
                {
                    ReadFrames(e, tracks, report);
                }
                catch (Exception ex) when (ex is XmlException || ex is FormatException)
                {
                    if (!parseErrorLogged)
                    {
                        parseErrorLogged = true;
                        Log.Error($"Error when parsing metadata of {e.Device.Name}", ex);
                    }
                }
            };
            EventHandler<MetadataProgressEventArgs> onProgress = (sender, e) => RaiseObjects(new DeviceId(e.Device), tracks, report, searchParameters.SessionId);

            metadataReader.OnMetadata += onMetadata;
            metadataReader.OnProgress += onProgress;
            try
            {
                SearchedRangeCollection searched = await metadataReader.StartAsync(searchParameters, ct);
                foreach (KeyValuePair<DeviceId, TimeRangeCollection> ranges in searched)
                {
                    if (report.DeviceReports.TryGetValue(ranges.Key, out DeviceReport deviceReport))
                    {
                        deviceReport.SearchedRanges = ranges.Value;
                    }
                }
            }
            finally
            {
                metadataReader.OnMetadata -= onMetadata;
                metadataReader.OnProgress -= onProgress;
            }

            return report;
        }

        private void RaiseObjects(DeviceId deviceId, Dictionary<SourceObjectId, Track> tracks, SearchReport report, object cookie)
        {
            List<VideoObject> objects = tracks.Where(t => t.Key.DeviceId == deviceId).Select(t => t.Value.ToVideoObject(t.Key)).ToList();
            foreach (SourceObjectId id in tracks.Keys.Where(k => k.DeviceId == deviceId).ToList())
            {
                tracks.Remove(id);
            }

            if (report.DeviceReports.TryGetValue(deviceId, out DeviceReport deviceReport))
            {
                deviceReport.ObjectCount += objects.Count;
                foreach (VideoObject videoObject in objects)
                {
                    deviceReport.DataRanges.Add(new TimeRange(videoObject.StartTimeUtc, videoObject.EndTimeUtc));
                }
            }

            if (objects.Any())
            {
                OnObjectsFound?.Invoke(this, new VideoObjectsFoundEventArgs(objects, cookie));
            }
        }

        private static void ReadFrames(MetadataEventArgs e, Dictionary<SourceObjectId, Track> tracks, SearchReport report)
        {
            XElement root = XElement.Parse(e.Metadata);
            report.DeviceReports.TryGetValue(new DeviceId(e.Device), out DeviceReport deviceReport);

            foreach (XElement frame in root.DescendantsAndSelf().Where(x => x.Name.LocalName == "Frame"))
            {
                string utcTime = (string)frame.Attribute("UtcTime");
                DateTime time = utcTime != null
                    ? DateTime.Parse(utcTime, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)
                    : e.Timestamp;
                string source = (string)frame.Attribute("Source") ?? string.Empty;
                if (deviceReport != null)
                {
                    deviceReport.FoundAnalytics = true;
                    deviceReport.HasConsolidatedMetadata |= source == ConsolidatedMetadataSource;
                }

                foreach (XElement element in frame.Elements().Where(x => x.Name.LocalName == "Object"))
                {
                    var id = new SourceObjectId(new DeviceId(e.Device), source, (string)element.Attribute("ObjectId"));
                    if (!tracks.TryGetValue(id, out Track track))
                    {
                        tracks[id] = track = new Track();
                    }

                    ObjectAttribute attributes = track.Add(element, time);
                    if (deviceReport != null)
                    {
                        deviceReport.DetectedObjectAttributes |= attributes;
                    }
                }
            }
        }

        private static XElement Child(XElement parent, string localName) =>
            parent?.Elements().FirstOrDefault(x => x.Name.LocalName == localName);

        private static double Number(XElement element, string attribute) =>
            double.Parse((string)element.Attribute(attribute), CultureInfo.InvariantCulture);

        private static KnownColor NearestColor(XElement color)
        {
            double x = Number(color, "X"), y = Number(color, "Y"), z = Number(color, "Z");
            return Palette.OrderBy(p => Math.Pow(p.Value[0] - x, 2) + Math.Pow(p.Value[1] - y, 2) + Math.Pow(p.Value[2] - z, 2)).First().Key;
        }

        /// <summary>
        /// What the frames have told about one object so far.
        /// </summary>
        private class Track
        {
            private readonly BoundingBoxSequence boxes = new BoundingBoxSequence();
            private readonly ClassTypeCollection classTypes = new ClassTypeCollection();
            private readonly Dictionary<VehicleType, double> vehicleTypes = new Dictionary<VehicleType, double>();
            private readonly Dictionary<ObjectColor, Dictionary<KnownColor, int>> colors = new Dictionary<ObjectColor, Dictionary<KnownColor, int>>();
            private readonly List<object> licensePlates = new List<object>();
            private readonly List<double> speeds = new List<double>();
            private DateTime start = DateTime.MaxValue, end = DateTime.MinValue, highlight;
            private double highlightArea = -1;

            public ObjectAttribute Add(XElement element, DateTime time)
            {
                var attributes = ObjectAttribute.None;
                start = time < start ? time : start;
                end = time > end ? time : end;

                XElement box = element.Descendants().FirstOrDefault(x => x.Name.LocalName == "BoundingBox");
                if (box != null)
                {
                    double left = (Number(box, "left") + 1) / 2, right = (Number(box, "right") + 1) / 2;
                    double top = (1 - Number(box, "top")) / 2, bottom = (1 - Number(box, "bottom")) / 2;
                    var rectangle = new Rectangle(Math.Min(left, right), Math.Min(top, bottom), Math.Max(left, right), Math.Max(top, bottom));
                    boxes.Add(time, rectangle);
                    // The best view is the frame where the object is largest.
                    if (rectangle.Width * rectangle.Height > highlightArea)
                    {
                        highlightArea = rectangle.Width * rectangle.Height;
                        highlight = time;
                    }
                }
                else if (highlightArea < 0)
                {
                    highlight = start;
                }

                foreach (XElement type in Types(Child(Child(element, "Appearance"), "Class")))
                {
                    if (Enum.TryParse(type.Value.Trim(), true, out ClassType classType))
                    {
                        classTypes.Add(classType, Likelihood(type));
                        attributes |= ObjectAttribute.ObjectType;
                    }
                }

                foreach (XElement type in Types(Child(Child(element, "Appearance"), "VehicleInfo")))
                {
                    if (Enum.TryParse(type.Value.Trim(), true, out VehicleType vehicleType))
                    {
                        vehicleTypes[vehicleType] = (vehicleTypes.TryGetValue(vehicleType, out double sum) ? sum : 0) + Likelihood(type);
                        attributes |= ObjectAttribute.VehicleType;
                    }
                }

                foreach (XElement cluster in element.Descendants().Where(x => x.Name.LocalName == "ColorCluster"))
                {
                    XElement color = Child(cluster, "Color");
                    if (color == null)
                    {
                        continue;
                    }

                    var ancestors = cluster.Ancestors().TakeWhile(a => a != element).Select(a => a.Name.LocalName).ToList();
                    ObjectColor part = ancestors.Contains("Upper") ? ObjectColor.ClothingUpper
                        : ancestors.Contains("Lower") ? ObjectColor.ClothingLower
                        : ObjectColor.Any;
                    attributes |= part == ObjectColor.Any ? ObjectAttribute.Color : ObjectAttribute.ClothingColor;
                    if (!colors.TryGetValue(part, out Dictionary<KnownColor, int> counts))
                    {
                        colors[part] = counts = new Dictionary<KnownColor, int>();
                    }

                    KnownColor known = NearestColor(color);
                    counts[known] = (counts.TryGetValue(known, out int count) ? count : 0) + 1;
                }

                XElement plate = element.Descendants().FirstOrDefault(x => x.Name.LocalName == "LicensePlateInfo");
                string plateNumber = Child(plate, "PlateNumber")?.Value.Trim();
                if (!string.IsNullOrEmpty(plateNumber))
                {
                    licensePlates.Add(new LicensePlateInfo(plateNumber, Child(plate, "CountryCode")?.Value.Trim()));
                }

                XElement speed = element.Descendants().FirstOrDefault(x => x.Name.LocalName == "Speed");
                if (speed != null)
                {
                    speeds.Add(double.Parse(speed.Value.Trim(), CultureInfo.InvariantCulture));
                }

                return attributes;
            }

            public VideoObject ToVideoObject(SourceObjectId id)
            {
                ObjectClassType classType = GetObjectClassType();
                bool isVehicle = classType == ObjectClassType.Vehicle || classType == ObjectClassType.Car || classType == ObjectClassType.Bus ||
                                 classType == ObjectClassType.Truck || classType == ObjectClassType.Bike;

                // The object's own colour is the vehicle's colour when it is a vehicle.
                var colorDescriptors = colors.ToDictionary(
                    c => c.Key == ObjectColor.Any && isVehicle ? ObjectColor.Vehicle : c.Key,
                    c => new ColorDescriptor(c.Value.OrderByDescending(v => v.Value).First().Key));

                ObjectTrackingInfo trackingInfo = null;
                if (boxes.Count > 0)
                {
                    List<Rectangle> all = boxes.GetEnumerable().ToList();
                    double distance = 0;
                    for (int i = 1; i < all.Count; i++)
                    {
                        distance += VideoObjectHelper.CalculateDistance(all[i - 1].CenterOfGravity, all[i].CenterOfGravity);
                    }

                    trackingInfo = new ObjectTrackingInfo(
                        new Rectangle(all.Min(r => r.Left), all.Min(r => r.Top), all.Max(r => r.Right), all.Max(r => r.Bottom)),
                        distance, boxes);
                }

                return new VideoObject(id, start, end, highlight, classType, trackingInfo, colorDescriptors,
                    speeds.Any() ? new AbsoluteMovement(new Measurement(speeds)) : null,
                    new Dictionary<string, List<object>> { { "LicensePlateInfo", licensePlates } });
            }

            private ObjectClassType GetObjectClassType()
            {
                if (vehicleTypes.Any())
                {
                    switch (vehicleTypes.OrderByDescending(v => v.Value).First().Key)
                    {
                        case VehicleType.Bus: return ObjectClassType.Bus;
                        case VehicleType.Car: return ObjectClassType.Car;
                        case VehicleType.Truck: return ObjectClassType.Truck;
                        case VehicleType.Bicycle:
                        case VehicleType.Motorcycle:
                        case VehicleType.Bike: return ObjectClassType.Bike;
                    }
                }

                if (classTypes.Any())
                {
                    switch (classTypes.GetBestGuess())
                    {
                        case ClassType.Human: return ObjectClassType.Human;
                        case ClassType.Vehical:
                        case ClassType.Vehicle: return ObjectClassType.Vehicle;
                        case ClassType.Animal: return ObjectClassType.Animal;
                        case ClassType.Face: return ObjectClassType.Face;
                        case ClassType.Other: return ObjectClassType.Other;
                    }
                }

                return licensePlates.Any() ? ObjectClassType.LicensePlate : ObjectClassType.Unknown;
            }

            /// <summary>
            /// The Type elements of a Class or VehicleInfo, also inside ClassCandidate elements.
            /// </summary>
            private static IEnumerable<XElement> Types(XElement holder) =>
                holder?.Descendants().Where(x => x.Name.LocalName == "Type") ?? Enumerable.Empty<XElement>();

            /// <summary>
            /// The Likelihood attribute of a Type, or the Likelihood element beside it (a
            /// ClassCandidate's); 1 when it has none.
            /// </summary>
            private static double Likelihood(XElement type)
            {
                string text = (string)type.Attribute("Likelihood") ?? type.Parent?.Elements().FirstOrDefault(x => x.Name.LocalName == "Likelihood")?.Value;
                return text != null ? double.Parse(text.Trim(), CultureInfo.InvariantCulture) : 1;
            }
        }
    }
}
