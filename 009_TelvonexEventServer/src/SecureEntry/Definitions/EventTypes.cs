/*
 * Defines the server connected and disconnected event types and groups them in ServerEventTypes,
 * which ACElementTypes.ServerType reads for its event ids. Only the disconnected event is tagged
 * with the Error category. Every read builds new event objects.
 */
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.TypeCategories;

namespace Telvonex.EventServer.SecureEntry.Definitions
{
    class EventTypes
    {
        [System.ComponentModel.Localizable(false)]
        public static ACEventType ServerConnected
        {
            get { return new ACEventType("SE_Connected", "Server connected", ACBuiltInIconKeys.ServerConnected); }
        }

        public static ACEventType ServerDisconnected
        {
            get
            {
                return new ACEventType("SE_Disconnected", "Server disconnected",
                    ACBuiltInIconKeys.ServerDisconnected, types:new []{ACBuiltInEventTypeCategories.Error});
            }
        }

        /// <summary>
        /// Returns a new two-element array on each read: connected first, then disconnected.
        /// </summary>
        public static ACEventType[] ServerEventTypes
        {
            get { return new[] {ServerConnected, ServerDisconnected}; }
        }
    }
}
