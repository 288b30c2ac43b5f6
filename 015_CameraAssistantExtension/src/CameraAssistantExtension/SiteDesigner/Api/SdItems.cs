/*
 * Groups the device lists of a site design export by kind and exposes them as one flat Devices
 * sequence. The JSON constructor stores each list and merges encoders and main units into a single
 * multi-channel list. It also substitutes empty lists for the last five kinds when they are
 * absent. Devices is rebuilt lazily on each read, so it reflects the stored lists without copying
 * them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdItems
    {
        [JsonConstructor]
        public SdItems(
            List<SdCamera> cameras, 
            List<SdMultiChannelCamera> encoders, 
            List<SdMultiChannelCamera> mainUnits, 
            List<SdSpeaker> speakers, 
            List<SdDoorStation> doorStations, 
            List<SdItem> physicalAccessControllers, 
            List<SdItem> radars, 
            List<SdItem> decoders, 
            List<SdItem> peopleCounters,
            List<SdItem> alerters,
            List<SdItem> pagingConsoles,
            List<SdItem> connectivityDevices,
            List<SdItem> environmentalSensors,
            List<SdItem> illuminatorsStandAlone)
        {
            this.cameras = cameras;
            this.speakers = speakers;
            this.doorStations = doorStations;
            this.physicalAccessControllers = physicalAccessControllers;
            this.radars = radars;
            this.decoders = decoders;
            this.peopleCounters = peopleCounters;
            // Alerters, paging consoles, connectivity devices, environmental sensors and
            // stand-alone illuminators fall back to empty lists when null, so Devices can
            // concatenate them without a check.
            this.alerters = alerters ?? new List<SdItem>();
            this.pagingConsoles = pagingConsoles ?? new List<SdItem>();
            this.connectivityDevices = connectivityDevices ?? new List<SdItem>();
            this.environmentalSensors = environmentalSensors ?? new List<SdItem>();
            this.illuminatorsStandAlone = illuminatorsStandAlone ?? new List<SdItem>();

            // Encoders come first, then main units. For example, two encoders and one main unit
            // give a three-item list, after which the two kinds can no longer be told apart.
            var all = new List<SdMultiChannelCamera>(encoders.Concat(mainUnits));
            this.multiChannelCameras = all;
        }

        private readonly List<SdCamera> cameras;
        private readonly List<SdMultiChannelCamera> multiChannelCameras;
        private readonly List<SdSpeaker> speakers;
        private readonly List<SdDoorStation> doorStations;
        private readonly List<SdItem> physicalAccessControllers;
        private readonly List<SdItem> radars;
        private readonly List<SdItem> decoders;
        private readonly List<SdItem> peopleCounters;
        private readonly List<SdItem> alerters;
        private readonly List<SdItem> pagingConsoles;
        private readonly List<SdItem> connectivityDevices;
        private readonly List<SdItem> environmentalSensors;
        private readonly List<SdItem> illuminatorsStandAlone;

        /// <summary>
        /// Devices are yielded in this order: cameras, multi-channel units, speakers, door
        /// stations, access controllers, radars, decoders, people counters, then the five defaulted
        /// kinds. Only the multi-channel units themselves appear here, not the cameras they hold.
        /// </summary>
        public IEnumerable<SdItem> Devices => cameras.Concat<SdItem>(this.multiChannelCameras)
            .Concat(speakers)
            .Concat(doorStations)
            .Concat(physicalAccessControllers)
            .Concat(radars)
            .Concat(decoders)
            .Concat(peopleCounters)
            .Concat(alerters)
            .Concat(pagingConsoles)
            .Concat(connectivityDevices)
            .Concat(environmentalSensors)
            .Concat(illuminatorsStandAlone);
    }
}
