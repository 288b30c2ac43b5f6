/*
 * Declares a many-to-many link between zones and camera ids that can be read or edited from either
 * side.
 */
using System.Collections.Generic;

namespace CameraAssistantExtension.AudioEdge
{
    internal interface IAudioEdgeConfigurationService
    {
        /// <summary>
        /// Takes a concrete List, while the reads return IList.
        /// </summary>
        void UpdateZoneList(List<Zone> zones);

        IList<Zone> GetAllZones();

        void AddCameraToZone(Zone zone, string cameraId);

        void RemoveCameraFromZone(Zone zone, string cameraId);

        IEnumerable<string> GetCamerasForZone(Zone zone);

        IList<Zone> GetZonesForCamera(string cameraId);
    }
}
