/*
 * Contract for audio zones and their cameras. The zone list is updated in one call. Cameras are
 * added to or removed from a zone by id, and lookups work both from zone to cameras and from
 * camera to zones. A single bool gets or sets the audio edge mode.
 */
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Util;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig
{
    internal interface IAudioEdgeConfigurationService 
    {
        void UpdateZoneList(List<AudioEdgeZone> zones);

        IList<AudioEdgeZone> GetAllZones();

        void AddCameraToZone(AudioEdgeZone zone, string cameraId);

        void RemoveCameraFromZone(AudioEdgeZone zone, string cameraId);

        IEnumerable<string> GetCamerasForZone(AudioEdgeZone zone);

        IList<AudioEdgeZone> GetZonesForCamera(string cameraId);

        bool GetAudioEdgeMode();

        void SetAudioEdgeMode(bool isAudioEdge);
    }
}
