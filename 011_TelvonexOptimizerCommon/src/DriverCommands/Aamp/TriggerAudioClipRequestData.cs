using System;
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.DriverCommands.Aamp
{
    /// <summary>
    /// Request of "POST:api/v1/audio-clip": plays the clips on the targets of a reservation.
    /// </summary>
    public class TriggerAudioClipRequestData
    {
        public TriggerAudioClipRequestData(Guid reservationId, List<string> audioClipIds)
        {
            ReservationId = reservationId;
            AudioClipIds = audioClipIds;
        }

        public string Method { get; set; } = Methods.Play;

        public Guid ReservationId { get; set; }

        public List<string> AudioClipIds { get; set; }
    }
}
