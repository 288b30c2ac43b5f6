using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig
{
    /// <summary>
    /// Configuration for Pro audio: sites with their credentials, and zones, audio files and visual
    /// profiles kept in a local configuration file.
    /// </summary>
    public interface IAudioProConfigurationService
    {
        /// <summary>
        /// Checks to see if the audio configuration file exists in the local headend filesystem.
        /// </summary>
        bool Exists { get; }

        /// <summary>
        /// Gets all sites in the AAMP Audio Video Manger.
        /// </summary>
        IList<AudioProSite> Sites { get; }

        /// <summary>
        /// Gets all zones in the AAMP Audio Video Manger.
        /// </summary>
        IList<AudioProZone> Zones { get; set; }

        /// <summary>
        /// Gets all audio files in the AAMP Audio Video Manger.
        /// </summary>
        IList<AudioProAudioFile> AudioFiles { get; set; }

        /// <summary>
        /// Gets all audio visual profiles in the AAMP Audio Video Manger.
        /// </summary>
        IList<AudioProVisualProfile> VisualProfiles { get; set; }

        /// <summary>
        /// Adds a site with credentials to the audio pro configuration
        /// </summary>
        /// <param name="newSite">
        /// The site to be added.
        /// </param>
        void AddOrUpdateSite(AudioProSite newSite);

        /// <summary>
        /// Removes the site from the audio pro configuration 
        /// </summary>
        /// <param name="siteId">
        /// The id of the site to remove
        /// </param>
        void RemoveSite(AudioProSite siteId);

        /// <summary>
        /// Links a camera to a zone by camera id; GetZonesForCamera returns every zone that lists
        /// the camera.
        /// </summary>
        void AddCameraToZone(AudioProZone zone, string cameraId);
        void RemoveCameraFromZone(AudioProZone zone, string cameraId);
        IList<string> GetCameraIdsForZone(AudioProZone zone);
        IList<AudioProZone> GetZonesForCamera(string cameraId);
        /// <summary>
        /// Clears the Pro configuration.
        /// </summary>
        void ResetAudioProConfiguration();
    }
}
