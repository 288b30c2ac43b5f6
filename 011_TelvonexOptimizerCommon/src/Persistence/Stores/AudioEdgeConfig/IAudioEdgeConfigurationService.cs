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
        /// Tells whether the configuration stored by the older speaker manager is in Audio Edge mode.
        /// </summary>
        bool GetLegacyAudioEdgeMode();
        bool GetAudioEdgeMode();
        void SetAudioEdgeMode(bool isAudioEdge);
        /// <summary>
        /// Tells whether an Audio Edge configuration has been saved.
        /// </summary>
        bool Exists { get; }
        /// <summary>
        /// Clears the stored edge configuration.
        /// </summary>
        void ResetAudioEdgeConfiguration();
    }
}
