using System;
using System.ComponentModel;
using System.Linq;
using VideoOS.Platform.Proxy.AlarmClient;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.ConfigurationAPI;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration;

namespace CameraAssistantExtension.EventHelper.Services
{
    /// <summary>
    /// Topic names and filter strings here are protocol values, so they are kept out of
    /// localization.
    /// </summary>
    [Localizable(false)]
    internal class EventFetchingService : IEventFetchingService
    {
        private const string InputActivated = "Input Activated";
        private const string InputDeactivated = "Input Deactivated";
        /// <summary>
        /// Static so every instance shares one alarm client; it is created only by the first
        /// constructor call.
        /// </summary>
        private static IAlarmClient alarmClient;

        /// <summary>
        /// The service to provide the ability to fetch the last triggered events
        /// </summary>
        public EventFetchingService()
        {
            // Bound to the master site's server, so event lines come from that server only.
            if (alarmClient == null) alarmClient = new AlarmClientManager().GetAlarmClient(VideoOS.Platform.EnvironmentManager.Instance.MasterSite.ServerId);
        }

        /// <summary>
        /// The last triggered event line
        /// </summary>
        public EventLine GetLastTriggeredEvent(string eventTopicName, ConfigurationItem subDeviceConfigItem)
        {
            // Stays null, so a timeout or communication failure yields null just like "no matching
            // event".
            EventLine eventLine = null;

            // Start index 0 with count 1 asks for a single line, which is taken as the latest
            // match.
            try
            {
                // gets a sequence of events from one item to a number of items
                EventLine[] eventLines = alarmClient.GetEventLines(0, 1, CreateEventFilter(eventTopicName, subDeviceConfigItem));

                // gets the first event from the sequence or returns null if there is no such element
                return eventLines.FirstOrDefault();
            }
            catch (Exception ex)
            {
                // Only connection failures are logged and swallowed; any other exception reaches
                // the caller.
                if (ex is TimeoutException || ex is System.ServiceModel.CommunicationException)
                {
                    Log.Error("Error fetching event lines: " + ex.Message);
                    return eventLine;
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Creates and configures a new event filter with specified parameters.
        /// </summary>
        /// <param name="topicName">Topic name of the event.</param>
        /// <param name="subDeviceConfigItem">Configuration item of the sub device.</param>
        /// <returns>Configured event filter.</returns>
        private EventFilter CreateEventFilter(string topicName, ConfigurationItem subDeviceConfigItem)
        {
            // Both conditions must hold: the event source is the sub-device and the topic name
            // contains the processed text.
            EventFilter eventFilter = new EventFilter
            {
                Conditions = new Condition[]
                {
                    new Condition
                    {
                        // Guid.Parse throws when the "Id" property is missing or not a GUID, and
                        // that error is rethrown by the caller.
                        Operator = Operator.Equals,
                        Target = Target.EventSource,
                        Value = Guid.Parse(ConfigApiHelper.GetProperty(subDeviceConfigItem, "Id")?.Value)
                    },
                    new Condition
                    {
                        Operator = Operator.Contains,
                        Target = Target.TopicName,
                        Value = GetProcessedTopicName(topicName)
                    }
                }
            };

            return eventFilter;
        }

        /// <summary>
        /// Translates event names to predefined constant values.
        /// </summary>
        /// <param name="topicName">The name of the event to translate.</param>
        /// <returns>A constant string representing the event name if it is recognized; otherwise, returns the original event name.</returns>
        private string GetProcessedTopicName(string topicName) => topicName switch
        {
            // Map 'InputActivated' event name to a predefined constant value
            // Map 'InputDeactivated' event name to a predefined constant value
            "InputActivated" => InputActivated,
            "InputDeactivated" => InputDeactivated,
            _ => topicName
        };
    }
}
