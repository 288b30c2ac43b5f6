using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using System.Text.RegularExpressions;

namespace CameraAssistantExtension.EventHelper.Converters
{
    /// <summary>
    /// Splits "namespace/event" topic names for display; the pattern text must not be localized.
    /// </summary>
    [Localizable(false)]
    internal class TopicNameConverter : IValueConverter
    {
        /// <summary>
        /// Greedy first group ends at the last slash, so "a/b/c" gives namespace "a/b" and event
        /// name "c".
        /// </summary>
        private const string TopicNameRegex = @"^(.+)\/([^\/]+)$";

        /// <summary>
        /// Gets or sets the part of the topic name that will be used as the value in the binding.
        /// </summary>
        public TopicNameParts TopicNamePart { get; set; }

        /// <summary>
        /// Converts a topic name to get its value based on the specified topic name part.
        /// </summary>
        /// <param name="value">The original topic name.</param>
        /// <param name="targetType">The target type of the binding.</param>
        /// <param name="parameter">An optional parameter.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The converted value based on the specified topic name part.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws when the bound value is not a string; a null value makes Regex.Match
            // throw.
            Match topicMatch = Regex.Match((string)value, TopicNameRegex);

            if (topicMatch.Success)
            {
                switch (TopicNamePart)
                {
                    case TopicNameParts.Namespace:
                        // The trailing slash is put back so namespace and event name placed side
                        // by side rebuild the full topic.
                        return topicMatch.Groups[1].Value + "/";
                    case TopicNameParts.EventName:
                        return topicMatch.Groups[2].Value;
                    // Only reached when a new TopicNameParts value is added without a case here.
                    default:
                        throw new NotImplementedException("This TopicNamePart value not handled");
                }
            }
            else if (!topicMatch.Success && TopicNamePart.Equals(TopicNameParts.Namespace))
            {
                // A name with no slash, or one ending in a slash, has no namespace part, so an
                // empty string is shown.
                return string.Empty;
            }

            // Without a match, EventName shows the whole original topic name.
            return value;
        }

        /// <summary>
        /// Converts a value back to the original data format.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // One-way converter: bindings must not write back through it.
            throw new NotImplementedException();
        }
    }
}
