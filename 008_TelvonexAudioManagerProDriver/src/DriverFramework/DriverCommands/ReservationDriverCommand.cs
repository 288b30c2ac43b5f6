/*
 * Serves the POST command on the reservation endpoint. The JSON parameter is parsed and sent to
 * create or remove according to its Method field. Each outcome comes back as a serialized response
 * carrying an HTTP status code, so no exception reaches the caller. Reservations are kept in the
 * container's shared concurrent dictionary under a new Guid, and the audio-clip command reads them
 * from there. Create first drops expired entries, then takes the lowest speaker channel that no
 * remaining reservation holds, and stores a reservation that is valid for ten minutes.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands.Aamp;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using BaseCommand = VideoOS.Platform.DriverFramework.Managers.BaseCommand;

namespace Telvonex.AudioManagerProDriver.DriverFramework.DriverCommands
{
    internal class ReservationDriverCommand : BaseCommand
    {
        private const string Endpoint = "api/v1/reservation";

        /// <summary>
        /// Expiry is measured in UTC from the moment of creation; a reservation created at 12:00:00
        /// UTC expires at 12:10:00 UTC.
        /// </summary>
        private static readonly TimeSpan ReservationValidDuration = TimeSpan.FromMinutes(10d);

        private readonly AampDriverContainer container;

        public ReservationDriverCommand(AampDriverContainer container)
        {
            this.container = container;

            // The endpoint becomes reachable as soon as this constructor runs, under the key
            // "POST:api/v1/reservation".
            this.container.CommandManager.RegisterCommand($"POST:{Endpoint}", this);
        }
        
        public override string Execute(string deviceId, string parameter)
        {
            try
            {
                // A literal JSON null deserializes to null and is answered with 400, while
                // malformed JSON throws and is answered with 500 by the catch below.
                var requestData = JsonConvert.DeserializeObject<ReservationRequestData>(parameter);
                if (requestData == null)
                {
                    Log.Error($"DriverCommand '{Endpoint}' received bad request.");
                    return JsonConvert.SerializeObject(new BaseResponseData(HttpStatusCode.BadRequest));
                }

                // The match is case-sensitive, so "Create" or a missing Method falls to the
                // default branch and gets 400.
                switch (requestData.Method)
                {
                    case "create":
                        return HandleCreateReservation(requestData);
                    case "remove":
                        return HandleRemoveReservation(requestData);
                    default:
                        Log.Error($"DriverCommand '{Endpoint}' received unknown method: {requestData.Method}");
                        return JsonConvert.SerializeObject(new BaseResponseData(HttpStatusCode.BadRequest));
                }
            }
            catch (Exception ex)
            {
                // This also catches the exception thrown when adding to the dictionary fails and
                // turns it into a 500 response.
                Log.Error($"Error when executing command '{Endpoint}'", ex);
                return JsonConvert.SerializeObject(new BaseResponseData(
                    HttpStatusCode.InternalServerError));
            }
        }

        private string HandleCreateReservation(ReservationRequestData requestData)
        {
            // A null or empty target list is rejected before any expired reservations are purged
            // or a channel is chosen.
            if (requestData.TargetIds == null || !requestData.TargetIds.Any())
            {
                Log.Error($"DriverCommand '{Endpoint}' received Create method " +
                          $"without TargetId.");
                return JsonConvert.SerializeObject(new BaseResponseData(HttpStatusCode.BadRequest));
            }

            // This purge must run before the channel search, because an expired entry that is
            // still in the dictionary would keep its channel marked as taken.
            RemoveExpiredReservations();
            
            if (!TryFindAvailableChannel(out int channel))
            {
                Log.Error("No available speaker channels to create a new reservation.");
                return JsonConvert.SerializeObject(
                    new BaseResponseData(HttpStatusCode.ServiceUnavailable));
            }

            return CreateNewReservation(channel, requestData);
        }

        private void RemoveExpiredReservations() {
            // This dictionary is shared through the container with the audio-clip command, which
            // reads entries but never removes them.
            ConcurrentDictionary<Guid, SpeakerReservation> speakerReservations = container.SpeakerReservations;

            var expiredReservationIds = speakerReservations
                .Where(s => s.Value.IsExpired)
                .Select(s => s.Key)
                .ToList();
            expiredReservationIds.ForEach(key =>
            {
                speakerReservations.TryRemove(key, out _);
            });
        }

        /// <summary>
        /// Scans indexes from 0 up to the speaker count minus one and returns the first one that is
        /// free. With three speakers and channels 0 and 2 reserved, it returns true and sets
        /// channel to 1. With all three reserved, it returns false and channel stays -1.
        /// </summary>
        private bool TryFindAvailableChannel(out int channel)
        {
            channel = -1;

            // The query is deferred, so every Contains call enumerates the dictionary's current
            // values again.
            var reservedChannels = container.SpeakerReservations.Values
                .Select(v => v.Channel);
            for (int i = 0; i < Definitions.Speakers.Count(); i++)
            {
                if (!reservedChannels.Contains(i))
                {
                    channel = i;
                    break;
                }
            }

            return channel != -1;
        }

        private string CreateNewReservation(int channel, ReservationRequestData requestData)
        {
            // A fresh Guid is used as the key, so TryAdd is expected to succeed; if it fails, the
            // exception becomes a 500 response in Execute.
            var reservationId = Guid.NewGuid();
            var speakerReservation = new SpeakerReservation(channel,
                DateTime.UtcNow.Add(ReservationValidDuration),
                requestData.TargetIds,
                requestData.VisualProfileEnabled,
                requestData.VisualProfileId,
                requestData.CustomText);
            if (!container.SpeakerReservations.TryAdd(reservationId, speakerReservation))
            {
                Log.Error($"Failed to add new speaker reservation with ID '{reservationId}'.");
                throw new Exception($"Unable to add new speaker reservation.");
            }

            // The response returns the expiry in UTC, while the log line shows it in local time.
            var responseData = new CreateReservationResponseData(reservationId, channel, speakerReservation.ExpireTimeUtc);
            Log.Debug($"Created reservation '{reservationId}' for channel '{channel}'. " +
                      $"Expire date: '{speakerReservation.ExpireTimeUtc.ToLocalTime():HH:mm:ss}'. " +
                      $"Reservation count: {container.SpeakerReservations.Count}");
            return JsonConvert.SerializeObject(responseData);
        }
        
        private string HandleRemoveReservation(ReservationRequestData requestData) 
        {
            // An empty reservation id gets 400 before the dictionary is touched.
            if (requestData.ReservationId == Guid.Empty) {
                Log.Error($"DriverCommand '{Endpoint}' received Remove method " +
                          $"with empty {nameof(ReservationRequestData.ReservationId)}.");
                return JsonConvert.SerializeObject(new BaseResponseData(HttpStatusCode.BadRequest));
            }

            // An unknown id is only logged and the response is still 200, so removing the same
            // reservation twice returns OK both times.
            if (container.SpeakerReservations.TryRemove(requestData.ReservationId, out SpeakerReservation oldReservation)) {
                Log.Debug($"Reservation '{requestData.ReservationId}' removed " +
                          $"for channel {oldReservation.Channel}. " +
                          $"Reservation count: {container.SpeakerReservations.Count}");
            } else {
                Log.Error($"Reservation '{requestData.ReservationId}' not found.");
            }

            return JsonConvert.SerializeObject(new BaseResponseData(HttpStatusCode.OK));
        }
    }
}
