/*
 * Turns an AnalyticsCapabilities flags value into a list of Viewbox icons for a one-way WPF
 * binding. Convert handles the Unspecified value itself with a faded question-mark icon and passes
 * any other value to GetCapabilityIcons. GetCapabilityIcons tests the flags in a fixed order
 * (scene, object classes, speed, plate recognition) and asks GetPath for each icon. GetPath looks
 * up a geometry by key in ResourceDictionary and fills it with ColorBrush or NoColorBrush, so all
 * three properties must be set before the first conversion.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Telvonex.OptimizerCommon.Persistence.DeviceData.Data;

namespace CameraAssistantExtension.Metadata.Converters
{
    public class MetadataCapabilitiesIconConverter : IValueConverter
    {
        /// <summary>
        /// Fill for icons that have no colored state, and for person or vehicle icons whose related
        /// enabled flag is not set.
        /// </summary>
        public Brush NoColorBrush { get; set; }
        /// <summary>
        /// Fill for the person icon when OccupancyEnabled is set, and for the vehicle icons when
        /// LPVEnabled is set.
        /// </summary>
        public Brush ColorBrush { get; set; }
        /// <summary>
        /// Must hold a Geometry under every key GetPath asks for; a value of another type becomes
        /// null Path data through the as cast.
        /// </summary>
        public ResourceDictionary ResourceDictionary { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<Viewbox> returnElements = new List<Viewbox>();

            // A value that is not an AnalyticsCapabilities, including null, yields an empty list
            // rather than an error.
            if (value is AnalyticsCapabilities capabilities)
            {
                // Only the exact Unspecified value takes this branch; its icon is narrowed to 16
                // wide and faded to 0.3 opacity.
                if (capabilities == AnalyticsCapabilities.Unspecified)
                {
                    Viewbox icon = GetPath("QuestionGeometry", false);
                    icon.Opacity = 0.3;
                    icon.Width = 16;
                    returnElements.Add(icon);
                }
                else
                {
                    returnElements = GetCapabilityIcons(capabilities);
                }
            }

            return returnElements;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// ObjectClassificationExtended wins over ObjectClassification. For example, Forensic |
        /// ObjectClassificationExtended | LPVEnabled gives six icons: shape, an uncolored person,
        /// then car, bus, truck and bike colored. A value holding only LPVEnabled or
        /// OccupancyEnabled gives an empty list.
        /// </summary>
        private List<Viewbox> GetCapabilityIcons(AnalyticsCapabilities capabilities)
        {
            List<Viewbox> elements = new List<Viewbox>();
            var lpvEnabled = capabilities.HasFlag(AnalyticsCapabilities.LPVEnabled);
            var occupancyEnabled = capabilities.HasFlag(AnalyticsCapabilities.OccupancyEnabled);

            // Scene
            if (capabilities.HasFlag(AnalyticsCapabilities.Forensic))
            {
                elements.Add(GetPath("ShapeGeometry", false));
            }

            // Object Classification
            if (capabilities.HasFlag(AnalyticsCapabilities.ObjectClassificationExtended))
            {
                elements.Add(GetPath("PersonGeometry", occupancyEnabled));
                elements.Add(GetPath("CarGeometry", lpvEnabled));
                elements.Add(GetPath("BusGeometry", lpvEnabled));
                elements.Add(GetPath("TruckGeometry", lpvEnabled));
                elements.Add(GetPath("BikeGeometry", lpvEnabled));
            }
            else if (capabilities.HasFlag(AnalyticsCapabilities.ObjectClassification))
            {
                elements.Add(GetPath("PersonGeometry", occupancyEnabled));
                elements.Add(GetPath("VehicleGeometry", lpvEnabled));
            }

            // Speed
            if (capabilities.HasFlag(AnalyticsCapabilities.Speed))
            {
                elements.Add(GetPath("SpeedGeometry", false));
            }

            // LPR
            if (capabilities.HasFlag(AnalyticsCapabilities.LicensePlateRecognition))
            {
                elements.Add(GetPath("LPVGeometry", false));
            }

            return elements;
        }

        /// <summary>
        /// Builds a new Path and Viewbox on every call, because a WPF element can have only one
        /// parent and cannot be shared between lists. The height is fixed at 20, and the width
        /// follows the geometry through uniform stretch.
        /// </summary>
        private Viewbox GetPath(string geometryKey, bool isColored)
        {
            Path path = new Path();
            path.Data = ResourceDictionary[geometryKey] as Geometry;
            path.Fill = isColored ? ColorBrush : NoColorBrush;

            Viewbox viewbox = new Viewbox
            {
                Child = path,
                Height = 20,
                Stretch = Stretch.Uniform
            };

            return viewbox;
        }
    }
}
