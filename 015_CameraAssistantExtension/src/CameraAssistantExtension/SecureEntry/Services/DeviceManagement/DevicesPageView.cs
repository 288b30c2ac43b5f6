/*
 * One page of merged devices plus the token for the next page. The device list must not be null,
 * but the token may be.
 */
using System;
using System.Collections.Generic;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    internal class DevicesPageView
    {
        public DevicesPageView(List<DeviceResourceComplete> deviceViews, string nextPaginationToken)
        {
            DeviceViews = deviceViews ?? throw new ArgumentNullException(nameof(deviceViews));
            NextPaginationToken = nextPaginationToken;
        }

        public IEnumerable<DeviceResourceComplete> DeviceViews { get; }
        public string NextPaginationToken { get; }
    }
}
