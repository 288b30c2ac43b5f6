using System.Collections.Generic;
using CameraAssistantExtension.Speaker.Common.Config;

namespace CameraAssistantExtension.Speaker.Client.SpeakerCommunication
{
   /// <summary>
   /// Service responsible for retrieving information via the HTTP API.
   /// </summary>
   internal interface ISpeakerCommunicationService
   {
      /// <summary>
      /// Returns all zones which are registered on Telvonex Speaker Manager server.
      /// </summary>
      /// <returns>List of zones.</returns>
      List<AudioGroup> GetAllZones();

      /// <summary>
      /// Returns specific zone by id which is registered on Telvonex Speaker Manager server.
      /// </summary>
      /// <param name="zoneId">Id of the zone.</param>
      AudioGroup GetZone(string zoneId);
   }
}
