/*
 * Decides whether one tracked video object passes the values of one forensic search filter. The
 * public IsMatch passes when no values are set, or when any one value matches. The private IsMatch
 * picks a rule by filter type and casts the value to the kind that type's filter creates.
 * Selection rules map chosen option ids to colors, object classes or directions, and the movement
 * rules compare the first and last of the object's tracked bounding boxes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.ForensicSearch
{
    /// <summary>
    /// Whether a video object passes a forensic filter: it must match one of the filter's values.
    /// Filter types that say nothing about objects let every object pass.
    /// </summary>
    internal static class VideoObjectFilterRules
    {
        /// <summary>
        /// An option id without an entry here never matches a color; a mapped id matches when its
        /// known color equals the object's color.
        /// </summary>
        private static readonly Dictionary<Guid, KnownColor> Colors = new Dictionary<Guid, KnownColor>
        {
            { ForensicSearchFilterList.ColorWhiteId, KnownColor.White },
            { ForensicSearchFilterList.ColorBlackId, KnownColor.Black },
            { ForensicSearchFilterList.ColorGrayId, KnownColor.Gray },
            { ForensicSearchFilterList.ColorRedId, KnownColor.Red },
            { ForensicSearchFilterList.ColorBlueId, KnownColor.Blue },
            { ForensicSearchFilterList.ColorGreenId, KnownColor.Green },
            { ForensicSearchFilterList.ColorYellowId, KnownColor.Yellow },
            { ForensicSearchFilterList.ColorBeigeId, KnownColor.Beige }
        };

        /// <summary>
        /// An object class can belong to several options: a car matches both the car and the
        /// vehicle option, and a bike both the bike and the vehicle option.
        /// </summary>
        private static readonly Dictionary<Guid, ObjectClassType[]> ObjectTypes = new Dictionary<Guid, ObjectClassType[]>
        {
            { ForensicSearchFilterList.ObjectTypeHumanId, new[] { ObjectClassType.Human } },
            // Vehicle stands for every kind of vehicle.
            { ForensicSearchFilterList.ObjectTypeVehicleId, new[] { ObjectClassType.Vehicle, ObjectClassType.Car, ObjectClassType.Bus, ObjectClassType.Truck, ObjectClassType.Bike } },
            { ForensicSearchFilterList.ObjectTypeBikeId, new[] { ObjectClassType.Bike } },
            { ForensicSearchFilterList.ObjectTypeBusId, new[] { ObjectClassType.Bus } },
            { ForensicSearchFilterList.ObjectTypeCarId, new[] { ObjectClassType.Car } },
            { ForensicSearchFilterList.ObjectTypeTruckId, new[] { ObjectClassType.Truck } }
        };

        public static bool IsMatch(SearchFilterType filterType, VideoObject videoObject, IReadOnlyCollection<FilterValueBase> filterValues)
        {
            // Several values are ORed together, and an empty collection lets every object pass.
            return !filterValues.Any() || filterValues.Any(v => IsMatch(filterType, videoObject, v));
        }

        private static bool IsMatch(SearchFilterType filterType, VideoObject videoObject, FilterValueBase value)
        {
            // Each case casts the value to the type its filter creates, and a value of another
            // type throws InvalidCastException.
            switch (filterType)
            {
                case SearchFilterType.Region:
                    return IsInRegion(videoObject, ((StringFilterValue)value).Text);
                case SearchFilterType.Direction:
                    return IsSelected(value, GetDirectionId(videoObject));
                case SearchFilterType.ObjectType:
                    // All options whose classes contain the object's class are passed on, so any
                    // one of them being selected is enough.
                    return IsSelected(value, ObjectTypes.Where(t => t.Value.Contains(videoObject.ObjectClassType)).Select(t => t.Key).ToArray());
                case SearchFilterType.Speed:
                    var speed = (DoubleRangeFilterValue)value;
                    var converter = ForensicSearchFilterList.SpeedConverter;
                    // The highest speed seen is compared with both bounds, inclusive, after the
                    // converter turns the display values back for comparison with meters per
                    // second. An object without speed data never matches.
                    var max = videoObject.AbsoluteMovement?.SpeedMetersPerSecond?.Max;
                    return max.HasValue && max.Value >= converter.ConvertFromDisplayValue(speed.Low) && max.Value <= converter.ConvertFromDisplayValue(speed.High);
                case SearchFilterType.LicensePlate:
                    // A blank plate passes. Otherwise any plate text that contains it, ignoring
                    // case, matches, so "b12" finds "AB123".
                    var plate = ((StringFilterValue)value).Text?.Trim();
                    return string.IsNullOrEmpty(plate) || videoObject.GetAllValues<LicensePlateInfo>("LicensePlateInfo")
                        .Any(p => p.Text?.IndexOf(plate, StringComparison.OrdinalIgnoreCase) >= 0);
                case SearchFilterType.VehicleColor:
                    return IsColor(videoObject, ObjectColor.Vehicle, value);
                case SearchFilterType.ClothingColorUpper:
                    return IsColor(videoObject, ObjectColor.ClothingUpper, value);
                case SearchFilterType.ClothingColorLower:
                    return IsColor(videoObject, ObjectColor.ClothingLower, value);
                case SearchFilterType.TimeOfDay:
                    var sector = (DoubleRangeFilterValue)value;
                    // Hours in local time as a fraction, so 14:30 gives 14.5. With Low above High
                    // the sector wraps midnight: 22 to 6 passes 23.5 and 3 but not 12.
                    var time = videoObject.StartTimeUtc.ToLocalTime().TimeOfDay.TotalHours;
                    return sector.Low <= sector.High ? time >= sector.Low && time <= sector.High : time >= sector.Low || time <= sector.High;
                case SearchFilterType.MinTimeInScene:
                    // This is an inclusive minimum in seconds, so a 10 second object passes a
                    // value of 10.
                    return videoObject.Duration.TotalSeconds >= ((DoubleFilterValue)value).Value;
                case SearchFilterType.SwayingObjects:
                    // How far the object got from where it was first seen, in percent of the
                    // image: swaying things (trees, flags) stay near 0.
                    var amount = GetMovementPercent(videoObject);
                    var range = (DoubleRangeFilterValue)value;
                    return amount >= range.Low && amount <= range.High;
                default:
                    return true;
            }
        }

        private static bool IsSelected(FilterValueBase value, params Guid[] ids)
        {
            // Nothing selected passes every object. Otherwise at least one of the given ids must
            // be among the selected ones.
            var selected = ((SelectionFilterValue)value).SelectedIds;
            return !selected.Any() || ids.Any(selected.Contains);
        }

        private static bool IsColor(VideoObject videoObject, ObjectColor part, FilterValueBase value)
        {
            // With a selection, the object must report a color for that part, and that color must
            // equal the one mapped from a selected id.
            var selected = ((SelectionFilterValue)value).SelectedIds;
            return !selected.Any() || (videoObject.TryGetColor(part, out var color) &&
                                       selected.Any(id => Colors.TryGetValue(id, out var known) && known == color));
        }

        private static bool IsInRegion(VideoObject videoObject, string region)
        {
            // The input must be four numbers in invariant culture, such as "0,0,0.5,1". TryParse
            // writes each into numbers[i], and Any stops at the first that fails, so the array is
            // fully filled only when all four parse.
            var parts = (region ?? string.Empty).Split(',');
            var numbers = new double[4];
            if (parts.Length != 4 || parts.Where((p, i) => !double.TryParse(p.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i])).Any())
            {
                // No region given (or none that can be read): no limit.
                return true;
            }

            // The object passes if the centre of gravity of any of its tracked boxes lies inside
            // the area. Without tracking info it fails.
            var area = new Rectangle(numbers[0], numbers[1], numbers[2], numbers[3]);
            return videoObject.ObjectTrackingInfo != null &&
                   videoObject.ObjectTrackingInfo.BoundingBoxSequence.GetEnumerable().Any(b => area.IsPointInside(b.CenterOfGravity));
        }

        /// <summary>
        /// The main direction from where the object was first seen to where it was last seen;
        /// Guid.Empty when it did not move.
        /// </summary>
        private static Guid GetDirectionId(VideoObject videoObject)
        {
            var boxes = videoObject.ObjectTrackingInfo?.BoundingBoxSequence.GetEnumerable().ToList();
            if (boxes == null || boxes.Count < 2)
            {
                return Guid.Empty;
            }

            var first = boxes.First().CenterOfGravity;
            var last = boxes.Last().CenterOfGravity;
            double dx = last.X - first.X, dy = last.Y - first.Y;
            if (dx == 0 && dy == 0)
            {
                return Guid.Empty;
            }

            // The larger change wins and ties go horizontal. For example, dx 0.2 and dy -0.2 give
            // right, and dx -0.1 and dy 0.3 give down, because a positive dy maps to down.
            if (Math.Abs(dx) >= Math.Abs(dy))
            {
                return dx > 0 ? ForensicSearchFilterList.DirectionRightId : ForensicSearchFilterList.DirectionLeftId;
            }

            return dy > 0 ? ForensicSearchFilterList.DirectionDownId : ForensicSearchFilterList.DirectionUpId;
        }

        private static double GetMovementPercent(VideoObject videoObject)
        {
            var boxes = videoObject.ObjectTrackingInfo?.BoundingBoxSequence.GetEnumerable().ToList();
            if (boxes == null || boxes.Count < 2)
            {
                return 0;
            }

            // The distance between the first and last centres is multiplied by 100 and capped at
            // 100, so a distance of 0.05 gives 5 and one of 1.5 gives 100.
            return Math.Min(100, 100 * VideoObjectHelper.CalculateDistance(boxes.First().CenterOfGravity, boxes.Last().CenterOfGravity));
        }
    }
}
