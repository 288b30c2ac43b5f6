// Stand-in for the VMS SDK (VideoOS.*): the ids of the VMS's own messages. See the README.
namespace VideoOS.Platform.Messaging
{
    public static class MessageId
    {
        public static class Server
        {
            public const string ConfigurationChangedIndication = "Server.ConfigurationChangedIndication";
            public const string NewEventIndication = "Server.NewEventIndication";
            public const string NewEventCommand = "Server.NewEventCommand";
        }

        public static class System
        {
            public const string SystemConfigurationChangedIndication = "System.SystemConfigurationChangedIndication";
            public const string SystemConfigurationChangedDetailsIndication = "System.SystemConfigurationChangedDetailsIndication";
            public const string LicenseChangedIndication = "System.LicenseChangedIndication";
        }

        public static class SmartClient
        {
            public const string ThemeChangedIndication = "SmartClient.ThemeChangedIndication";
            public const string WorkSpaceStateChangedIndication = "SmartClient.WorkSpaceStateChangedIndication";
            public const string GetCurrentWorkspaceRequest = "SmartClient.GetCurrentWorkspaceRequest";
            public const string SmartClientMessageCommand = "SmartClient.SmartClientMessageCommand";
            /// <summary>Removes the message with the SmartClientMessageData's MessageId.</summary>
            public const string SmartClientMessageRemoveCommand = "SmartClient.SmartClientMessageRemoveCommand";
            public const string PlaybackCommand = "SmartClient.PlaybackCommand";
            public const string PlaybackDeviceInformation = "SmartClient.PlaybackDeviceInformation";
            public const string PlaybackCurrentTimeIndication = "SmartClient.PlaybackCurrentTimeIndication";
            public const string ShownWorkSpaceChangedIndication = "SmartClient.ShownWorkSpaceChangedIndication";
            public const string SelectedViewChangedIndication = "SmartClient.SelectedViewChangedIndication";
        }

        public static class Control
        {
            public const string DriverCommand = "Control.DriverCommand";
            public const string DriverResponse = "Control.DriverResponse";
        }
    }
}
