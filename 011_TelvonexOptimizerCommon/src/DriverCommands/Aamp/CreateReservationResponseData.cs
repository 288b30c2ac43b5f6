using System;
using System.Net;

namespace Telvonex.OptimizerCommon.DriverCommands.Aamp
{
    /// <summary>
    /// Reply of the "create" method of "POST:api/v1/reservation": the new reservation, the VMS
    /// speaker channel it holds and when it expires (UTC).
    /// </summary>
    public class CreateReservationResponseData : BaseResponseData
    {
        public CreateReservationResponseData(Guid reservationId, int vmsSpeakerChannel, DateTime expiresUtc)
            : base(HttpStatusCode.OK)
        {
            ReservationId = reservationId;
            VmsSpeakerChannel = vmsSpeakerChannel;
            ExpiresUtc = expiresUtc;
        }

        public Guid ReservationId { get; set; }

        public int VmsSpeakerChannel { get; set; }

        public DateTime ExpiresUtc { get; set; }
    }
}
