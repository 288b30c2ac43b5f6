/*
 * Serves the POST command on the audio-clip endpoint, where "play" is the only method accepted.
 * Play checks that clip ids and a reservation id are present. It then looks up the reservation in
 * the container's shared dictionary, which the reservation command fills, and answers 404 if it is
 * missing or 410 if it has expired. Otherwise it asks the AAMP API service to play the first clip
 * on the reservation's stored targets, using the reservation's custom text and visual profile
 * settings. AAMP errors are turned into responses by ResponseFactory, and any other exception
 * becomes 500.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands.Aamp;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.DriverFramework.Managers;

namespace Telvonex.AudioManagerProDriver.DriverFramework.DriverCommands
{
    internal class TriggerAudioClipDriverCommand : BaseCommand
    {
        private const string Endpoint = "api/v1/audio-clip";

        private readonly AampDriverContainer container;

        public TriggerAudioClipDriverCommand(AampDriverContainer container)
        {
            this.container = container;

            // The endpoint is registered under the key "POST:api/v1/audio-clip" as soon as this
            // constructor runs.
            this.container.CommandManager.RegisterCommand($"POST:{Endpoint}", this);
        }

        public override string Execute(string deviceId, string parameter)
        {
            try
            {
                // A JSON null gives 400 here, while malformed JSON throws and is answered with 500
                // by the catch below.
                var requestData = JsonConvert.DeserializeObject<TriggerAudioClipRequestData>(parameter);
                if (requestData == null)
                {
                    Log.Error($"DriverCommand '{Endpoint}' received bad request.");
                    return JsonConvert.SerializeObject(new BaseResponseData(HttpStatusCode.BadRequest));
                }

                // The match is case-sensitive, and a null Method also ends in the default branch.
                switch (requestData.Method)
                {
                    case "play":
                        return HandlePlayMethod(requestData);
                    default:
                        Log.Error($"DriverCommand '{Endpoint}' received unknown method: {requestData.Method}");
                        return JsonConvert.SerializeObject(new BaseResponseData(HttpStatusCode.BadRequest));
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Error when executing command '{Endpoint}'", ex);
                return JsonConvert.SerializeObject(new BaseResponseData(
                    HttpStatusCode.InternalServerError));
            }
        }

        /// <summary>
        /// Validation comes first, then the lookup, then the expiry check, so a request with both a
        /// bad clip list and an unknown reservation gets 400 rather than 404.
        /// </summary>
        private string HandlePlayMethod(TriggerAudioClipRequestData requestData)
        {
            string validationError = ValidatePlayMethodParameters(requestData);
            if (validationError != null)
            {
                return validationError;
            }

            // Expired entries are not removed here; they are only purged when a new reservation is
            // created.
            if (!container.SpeakerReservations.TryGetValue(requestData.ReservationId, out var speakerReservation))
            {
                Log.Error($"DriverCommand '{Endpoint}' received Play method " +
                          $"for invalid {nameof(TriggerAudioClipRequestData.ReservationId)}: {requestData.ReservationId}");
                return JsonConvert.SerializeObject(new BaseResponseData(HttpStatusCode.NotFound));
            }

            // An expired reservation still in the dictionary gets 410, which the caller can tell
            // apart from the 404 for an id that was never present or has been removed.
            if (speakerReservation.IsExpired)
            {
                Log.Error($"DriverCommand '{Endpoint}' received Play method " +
                          $"for expired {nameof(TriggerAudioClipRequestData.ReservationId)}: {requestData.ReservationId}");
                return JsonConvert.SerializeObject(new BaseResponseData(HttpStatusCode.Gone));
            }

            // Only the first clip id is played and any others are ignored. The call blocks until
            // the AAMP request finishes because Execute must return a string, and GetResult
            // rethrows a failure as the original exception.
            return TriggerAudioClipAsync(speakerReservation.AampTargets,
                 requestData.AudioClipIds.First(), speakerReservation.CustomText,
                speakerReservation.VisualProfileEnabled, speakerReservation.VisualProfileId).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        private async Task<string> TriggerAudioClipAsync(
            System.Collections.Generic.List<string> aampTargets,
            string audioClipId,
            string customText,
            VisualProfileEnabledMode? visualProfileEnabled,
            long? visualProfileId)
        {
            try
            {
                // The service is fetched from the connection manager on every play call instead of
                // being held by this command.
                IAampApiService aampApiService = container.ConnectionManager.GetAampApiService();

                // Priority is always sent as "HIGH"; all other values come from the stored
                // reservation except the clip id.
                await aampApiService.PlayAudioClipAsync(aampTargets,
                    audioClipId, "HIGH", customText, visualProfileEnabled, visualProfileId);

                Log.Debug($"Triggered audio clip (#{audioClipId}) " +
                          $"on AAMP targets: [{string.Join("|", aampTargets)}]");
                return JsonConvert.SerializeObject(new TriggerAudioClipResponseData());
            }
            catch (AampApiException ex)
            {
                // Only AamApiException-typed errors are handled here; any other exception passes
                // through GetResult up to Execute and becomes a 500 response.
                Log.Error($"AAMP returned an error when triggering audio clip (#{audioClipId}) " +
                          $"on AAMP targets [{string.Join("|", aampTargets)}]. {ex.Message}");
                return JsonConvert.SerializeObject(ResponseFactory.CreateResponseFromException(ex));
            }
        }

        /// <summary>
        /// Returns a serialized 400 response for the first failed check, or null when both checks
        /// pass, and the caller sends any non-null result unchanged.
        /// </summary>
        private string ValidatePlayMethodParameters(TriggerAudioClipRequestData requestData)
        {
            if (requestData.AudioClipIds == null || !requestData.AudioClipIds.Any())
            {
                Log.Error($"DriverCommand '{Endpoint}' received Play method " +
                          $"without {nameof(TriggerAudioClipRequestData.AudioClipIds)}.");
                return JsonConvert.SerializeObject(new BaseResponseData(HttpStatusCode.BadRequest));
            }

            // An empty reservation id is rejected here, before any dictionary lookup could return
            // 404.
            if (requestData.ReservationId == Guid.Empty)
            {
                Log.Error($"DriverCommand '{Endpoint}' received Play method " +
                          $"with empty {nameof(TriggerAudioClipRequestData.ReservationId)}.");
                return JsonConvert.SerializeObject(new BaseResponseData(HttpStatusCode.BadRequest));
            }

            return null;
        }
    }
}
