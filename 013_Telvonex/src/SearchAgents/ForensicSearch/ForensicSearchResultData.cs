/*
 * Presents one tracked video object from analytics metadata as a search result. The constructor
 * builds the title and time span once. The properties and bounding shapes are computed on demand
 * from the stored object. GetBoundingShapesAsync draws a thinned trail of centre points, the
 * current box, and coloured start and end markers. Two static fields are shared by every instance:
 * supportsShapeColor is checked once by reflection and gates all colouring, and
 * hasTrackedException lets only the first caught exception be reported.
 */
namespace Telvonex.SearchAgents.ForensicSearch
{
    using Telvonex.OptimizerCommon.Metadata.Data;
    using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
    using Telvonex.SearchAgents.Properties;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Media;
    using VideoOS.Platform;
    using VideoOS.Platform.Search;
    using VideoOS.Platform.Search.Results;

    internal class ForensicSearchResultData : SearchResultData
    {
        /// <summary>
        /// Source of every value shown. Read by the constructor, both bounding shape overloads,
        /// GetPropertiesAsync and GetBestGuessLicensePlateInfo.
        /// </summary>
        private readonly VideoObject videoObject;

        internal ForensicSearchResultData(Guid id, VideoObject videoObject, Item camera)
            : base(id)
        {
            this.videoObject = videoObject;

            if (videoObject.ObjectClassType != ObjectClassType.Unknown)
            {
                Title = ObjectClassTypeDescription.AsDisplayString(videoObject.ObjectClassType);
            }
            else
            {
                Title = Resources.FsSearchResultTitleDefault;
            }

            // A plate reading takes precedence over the object id in the title suffix. Plate text
            // ABC123 gives "<class> (ABC123)", and with no plate, object id 42 gives "<class>
            // (#42)".
            var licensePlateInfo = GetBestGuessLicensePlateInfo();

            if (licensePlateInfo != null)
            {
                Title += $" ({licensePlateInfo.Text})";
            }
            else
            {
                Title += $" (#{videoObject.Id.ObjectId})";
            }

            Item = camera;
            RelatedItems = null;

            BeginTime = videoObject.StartTimeUtc;
            TriggerTime = videoObject.HighlightTimeUtc;
            // The end is extended two seconds past the object's last time, so an object ending at
            // 12.0 s yields an EndTime of 14.0 s.
            EndTime = videoObject.EndTimeUtc + TimeSpan.FromSeconds(2);
        }

        [Localizable(false)]
        private const string NoValueText = "-";
        [Localizable(false)]
        private const string LicensePlateWithCountryCodeFormat = "{0} ({1})";

        /// <summary>
        /// Properties are added in a fixed order: classification, colour, speed, plate, producer.
        /// An exception stops further additions, but the properties already added are still
        /// returned and the exception goes to HandleException.
        /// </summary>
        protected override Task<ICollection<VideoOS.Platform.Search.Results.ResultProperty>> GetPropertiesAsync(CancellationToken token)
        {
            var properties = new List<VideoOS.Platform.Search.Results.ResultProperty>();

            try
            {
                string classification;
                if (videoObject.ObjectClassType != ObjectClassType.Unknown)
                {
                    classification = ObjectClassTypeDescription.AsDisplayString(videoObject.ObjectClassType);
                }
                else
                {
                    classification = NoValueText;
                }

                properties.Add(new VideoOS.Platform.Search.Results.ResultProperty(Resources.FsResultPropClassification, classification));

                // If an upper clothing colour exists, a combined upper and lower clothing line is
                // shown. Otherwise the general object colour is used, and with neither, no colour
                // property is added.
                if (videoObject.TryGetColor(ObjectColor.ClothingUpper, out var upper))
                {
                    videoObject.TryGetColor(ObjectColor.ClothingLower, out var lower);
                    properties.Add(new VideoOS.Platform.Search.Results.ResultProperty(
                        Resources.FsResultPropClothingColor,
                        string.Format(
                            Resources.FsResultValueClothingColor,
                            KnownColorDescription.AsDisplayString(upper),
                            KnownColorDescription.AsDisplayString(lower))));
                }
                else if (videoObject.TryGetColor(ObjectColor.Any, out var objectColor))
                {
                    properties.Add(new VideoOS.Platform.Search.Results.ResultProperty(Resources.FsResultPropColor, KnownColorDescription.AsDisplayString(objectColor)));
                }

                // The null-conditional skips the property when either AbsoluteMovement or its
                // speed is missing. The label includes the converter's display unit.
                if (videoObject.AbsoluteMovement?.SpeedMetersPerSecond != null)
                {
                    var displayUnit = ForensicSearchFilterList.SpeedConverter;
                    var measurement = videoObject.AbsoluteMovement.SpeedMetersPerSecond;
                    properties.Add(new VideoOS.Platform.Search.Results.ResultProperty(
                        string.Format(Resources.FsResultPropAbsSpeed, displayUnit.DisplayUnit),
                        displayUnit.GetValue(measurement.Max.ToString(CultureInfo.InvariantCulture))));
                }

                var licensePlateInfo = GetBestGuessLicensePlateInfo();
                if (licensePlateInfo != null)
                {
                    // A country code is appended in parentheses, e.g. "ABC123 (SE)". Without one,
                    // only the plate text is shown.
                    string licensePlateResultValue = !string.IsNullOrEmpty(licensePlateInfo.CountryCode) ? string.Format(LicensePlateWithCountryCodeFormat, licensePlateInfo.Text, licensePlateInfo.CountryCode) : licensePlateInfo.Text;
                    properties.Add(new VideoOS.Platform.Search.Results.ResultProperty(Resources.FsResultPropLicensePlate, licensePlateResultValue));
                }

                if (!string.IsNullOrEmpty(videoObject.Id.Source))
                {
                    properties.Add(new VideoOS.Platform.Search.Results.ResultProperty(Resources.MetadataProducerLabel, GetMetadataProducerFriendlyName(videoObject.Id.Source)));
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return Task.FromResult((ICollection<VideoOS.Platform.Search.Results.ResultProperty>)properties);
        }

        [Localizable(false)]
        private static bool supportsShapeColor = typeof(VideoOS.Platform.Search.Results.BoundingShape).GetProperty("LineColor") != null;
        /// <summary>
        /// Static, so it is shared across all results. Once set, no later exception from any
        /// instance is reported.
        /// </summary>
        private static bool hasTrackedException = false;

        [Obsolete]
        protected override Task<ICollection<VideoOS.Platform.Search.Results.BoundingShape>> GetBoundingShapesAsync(CancellationToken ct)
        {
            try
            {
                // Uses the highlight time as the moment to draw.
                return GetBoundingShapesAsync(videoObject, videoObject.HighlightTimeUtc);
            }
            catch (Exception ex)
            {
                // Reported once, then rethrown so the caller still sees the failure.
                HandleException(ex);
                throw;
            }
        }

        protected override Task<ICollection<VideoOS.Platform.Search.Results.BoundingShape>> GetBoundingShapesAsync(DateTime time, CancellationToken ct)
        {
            try
            {
                return GetBoundingShapesAsync(videoObject, time);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Amount passed to Rectangle.Inflate, in the same units as the box coordinates.
        /// </summary>
        const float BoundingBoxInflation = 0.02f;
        const float MinimumTrailPointDistance = 0.05f; // Distance between new trail point and last trail point

        /// <summary>
        /// Shapes are appended in order: trail points outside the current box, then the box, then
        /// the start and end markers. The list is capped at 200 entries.
        /// </summary>
        private static Task<ICollection<VideoOS.Platform.Search.Results.BoundingShape>> GetBoundingShapesAsync(VideoObject videoObject, DateTime time,
            bool inflateBoundingBox = true, bool drawTrail = true)
        {
            var shapes = new List<VideoOS.Platform.Search.Results.BoundingShape>();

            if (videoObject.ObjectTrackingInfo == null)
            {
                return Task.FromResult((ICollection<VideoOS.Platform.Search.Results.BoundingShape>)shapes);
            }

            var trackingInfo = videoObject.ObjectTrackingInfo;

            VideoOS.Platform.Search.Results.EllipseBoundingShape startPoint = null;
            VideoOS.Platform.Search.Results.EllipseBoundingShape lastPoint = null;

            // Looks up a box for the requested time with a one-second window. Without one, nothing
            // is drawn, not even the trail.
            var rectangle = trackingInfo.BoundingBoxSequence.GetFirstOrDefaultFromTime(time, TimeSpan.FromMilliseconds(1000));
            if (rectangle == null)
            {
                return Task.FromResult((ICollection<VideoOS.Platform.Search.Results.BoundingShape>)shapes);
            }

            var actualBoundingBox = rectangle;

            actualBoundingBox = actualBoundingBox.Inflate(inflateBoundingBox ? BoundingBoxInflation : 0f);

            if (drawTrail)
            {
                VideoOS.Platform.Search.Results.BoundingShape boundingShape;
                Point previousPoint = null;
                // A centre is accepted only if it is the first or lies more than 0.05 from the
                // last accepted centre. For example, with centres at x 0.10, 0.13 and 0.17 on one
                // line, 0.13 is skipped (0.03 away) and 0.17 is accepted (0.07 away).
                foreach (var boundingBox in trackingInfo.BoundingBoxSequence.GetEnumerable())
                {
                    var p = boundingBox.CenterOfGravity;

                    if (previousPoint == null || VideoObjectHelper.CalculateDistance(p, previousPoint) > MinimumTrailPointDistance)
                    {
                        if (!actualBoundingBox.IsPointInside(p))
                        {
                            boundingShape = CreatePoint(p);
                            shapes.Add(boundingShape);
                        }
                        // Updated even when the point falls inside the box and is not drawn, so
                        // spacing is measured from the last accepted centre, not the last drawn
                        // one.
                        previousPoint = p;
                    }
                }

                // At this point the list holds only ellipses from CreatePoint, so these casts
                // hold. Markers need at least two trail points.
                if (shapes.Count >= 2)
                {
                    startPoint = (EllipseBoundingShape)shapes[0];
                    lastPoint = (EllipseBoundingShape)shapes[shapes.Count - 1];
                }
            }

            // License plates get a red box; other classes keep the default colour.
            shapes.Add(CreateBoundingBoxShape(actualBoundingBox,
                videoObject.ObjectClassType == ObjectClassType.LicensePlate ? (Color?)Colors.Red : null));

            // Markers appear only when the object travelled more than 0.06.
            if (trackingInfo.TravelDistance > 0.06)
            {
                if (startPoint != null && lastPoint != null && supportsShapeColor)
                {
                    // Enlarged from the default 0.005 trail dot. SetBoundingShapeColor returns the
                    // same instance, so Remove finds it and Add moves it behind the box in the
                    // list.
                    startPoint.Width = startPoint.Height = 0.025;
                    startPoint = (EllipseBoundingShape)SetBoundingShapeColor(startPoint, Colors.DarkGreen, Colors.LightGreen);
                    shapes.Remove(startPoint);
                    shapes.Add(startPoint);
                    lastPoint.Width = lastPoint.Height = 0.025;
                    lastPoint = (EllipseBoundingShape)SetBoundingShapeColor(lastPoint, Colors.DarkRed, Colors.Red);
                    shapes.Remove(lastPoint);
                    shapes.Add(lastPoint);
                }
            }

            // Because the box and markers are appended last, a trail of 200 or more points pushes
            // them out of the returned list.
            return Task.FromResult((ICollection<VideoOS.Platform.Search.Results.BoundingShape>)shapes.Take(200).ToList());
        }

        /// <summary>
        /// Draws a small ellipse at the point, 0.005 wide by default. Colour is applied only when
        /// one is given and supported.
        /// </summary>
        private static VideoOS.Platform.Search.Results.BoundingShape CreatePoint(Point point, double size = 0.005, Color? color = null)
        {
            VideoOS.Platform.Search.Results.BoundingShape boundingShape = new EllipseBoundingShape
            {
                X = point.X,
                Y = point.Y,
                Width = size,
                Height = size
            };
            if (color.HasValue && supportsShapeColor)
            {
                boundingShape = SetBoundingShapeColor(boundingShape, color.Value, color.Value);
            }
            return boundingShape;
        }

        private static VideoOS.Platform.Search.Results.BoundingShape CreateBoundingBoxShape(Rectangle rectangle, Color? color = null)
        {
            VideoOS.Platform.Search.Results.BoundingShape boundingShape = new RectangleBoundingShape
            {
                X = rectangle.Left,
                Y = rectangle.Top,
                Width = rectangle.Width,
                Height = rectangle.Height
            };

            if (color.HasValue && supportsShapeColor)
            {
                boundingShape = SetBoundingShapeColor(boundingShape, color.Value);
            }
            return boundingShape;
        }

        /// <summary>
        /// Mutates and returns the same shape. Rectangles from CreateBoundingBoxShape get a null
        /// fill because no fill colour is passed.
        /// </summary>
        private static VideoOS.Platform.Search.Results.BoundingShape SetBoundingShapeColor(VideoOS.Platform.Search.Results.BoundingShape boundingShape, Color lineColor, Color? fillColor = null)
        {
            boundingShape.LineColor = lineColor;
            boundingShape.FillColor = fillColor;

            return boundingShape;
        }

        private void HandleException(Exception ex)
        {
            if (!hasTrackedException)
            {
                hasTrackedException = true;
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// NaN yields "-". Otherwise the fraction is scaled to percent in the UI culture, e.g.
        /// 0.1234 with one decimal gives "12.3".
        /// </summary>
        private string ToPercent(double value, int numDecimals)
        {
            if (double.IsNaN(value))
            {
                return NoValueText;
            }

            return (100.0 * value).ToString($"F{numDecimals}", Thread.CurrentThread.CurrentUICulture);
        }

        [Localizable(false)]
        private string GetMetadataProducerFriendlyName(string source)
        {
            // Known producer ids map to fixed English names that are not localized. Any other id
            // is wrapped in angle brackets, e.g. "abc" becomes "<abc>".
            switch (source)
            {
                case "AnalyticsSceneDescription":
                    return "Analytics scene description";
                case "objectanalytics":
                    return "Telvonex object analytics";
                case "VideoMotionTracker":
                    return "Telvonex video motion tracker";
                case "AnalyticsObjectDescription":
                    return "Analytics object description";
                default:
                    return "<" + source + ">";
            }
        }

        /// <summary>
        /// Prefers the first reading that carries a country code, otherwise the first reading, and
        /// returns null when there are none. Both the constructor and GetPropertiesAsync call it,
        /// so the title and the plate property show the same reading.
        /// </summary>
        private LicensePlateInfo GetBestGuessLicensePlateInfo()
        {
            List<LicensePlateInfo> infos = videoObject.GetAllValues<LicensePlateInfo>("LicensePlateInfo");
            var licensePlateInfos = infos.Where(i => !string.IsNullOrEmpty(i.CountryCode));
            if (licensePlateInfos.Any())
            {
                return licensePlateInfos.FirstOrDefault();
            }
            return infos.FirstOrDefault();
        }
    }
}
