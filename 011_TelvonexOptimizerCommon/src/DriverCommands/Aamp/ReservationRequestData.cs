/*
 * Carries the arguments of one reservation command to the driver.
 */
using System;
using System.Collections.Generic;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json;

namespace Telvonex.OptimizerCommon.DriverCommands.Aamp
{
    /// <summary>
    /// Request of "POST:api/v1/reservation". Method is "create" (TargetIds and the visual options
    /// are used) or "remove" (only ReservationId is used).
    /// </summary>
    public class ReservationRequestData
    {
        /// <summary>
        /// The constructor only stores its arguments and checks none of them, so a remove request
        /// still holds any target ids or visual options it is given.
        /// </summary>
        public ReservationRequestData(string method, List<string> targetIds, Guid reservationId,
            VisualProfileEnabledMode? visualProfileEnabled, long? visualProfileId, string customText)
        {
            Method = method;
            TargetIds = targetIds;
            ReservationId = reservationId;
            VisualProfileEnabled = visualProfileEnabled;
            VisualProfileId = visualProfileId;
            CustomText = customText;
        }

        public string Method { get; set; }

        public List<string> TargetIds { get; set; }

        public Guid ReservationId { get; set; }

        /// <summary>
        /// The nullable options let a request leave the visual profile, its id or the custom text
        /// without a value.
        /// </summary>
        public VisualProfileEnabledMode? VisualProfileEnabled { get; set; }

        public long? VisualProfileId { get; set; }

        public string CustomText { get; set; }
    }
}
