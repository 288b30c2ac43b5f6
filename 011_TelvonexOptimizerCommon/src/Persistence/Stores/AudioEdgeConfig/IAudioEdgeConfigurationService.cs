using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig
{
    /// <summary>
    /// This class serves as the api that handles communication between the administration
    /// plugin and the client plugins for Audio Control State between the selection of edge
    /// speakers to a zone and the camera that is streaming that zone. This is done via a
    /// configuration file in the installation of telvonex optimizer.
    /// </summary>
    public interface IAudioEdgeConfigurationService
    {
        /// <summary>
        /// Replaces the stored zone list with the given zones.
        /// </summary>
        void UpdateZoneList(List<AudioEdgeZone> zones);
        IList<AudioEdgeZone> GetAllZones();
        /// <summary>
        /// Cameras are identified by string id. Adding one links a camera to a zone, and a camera
        /// may belong to several zones, as GetZonesForCamera returns a list.
        /// </summary>
        void AddCameraToZone(AudioEdgeZone zone, string cameraId);
        void RemoveCameraFromZone(AudioEdgeZone zone, string cameraId);
        IEnumerable<string> GetCamerasForZone(AudioEdgeZone zone);
        IList<AudioEdgeZone> GetZonesForCamera(string cameraId);
        /// <summary>
        /// Tells whether the configuration is in legacy mode rather than edge mode.
        /// </summary>
        bool GetLegacyAudioEdgeMode();
        /// <summary>
        /// Clears the stored edge configuration.
        /// </summary>
        void ResetAudioEdgeConfiguration();
    }
}
