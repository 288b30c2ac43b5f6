/*
 * Drives Pro audio zones through the device driver of a VMS speaker. Zones, visual profiles and
 * clips are read from the audio Pro configuration service, while playing a clip or talking first
 * obtains a speaker reservation from the driver through JSON POST commands. One reservation is
 * cached per client and guarded by a semaphore. It is reused only when target, site and options
 * match and more than five minutes remain; otherwise it is removed on the driver and a new one is
 * created. Each action then points the target's speakers at the reserved channel, and any failure
 * is mapped to a message raised through FireErrorOccurred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VideoOS.Platform;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.DriverCommands.Aamp;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig;
using Telvonex.OptimizerCommon.Properties;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    /// <summary>
    /// A client for audio targets that are Pro audio zones,
    /// reached through the device driver of a VMS speaker.
    /// </summary>
    internal class ProAudioTargetClient : BaseAudioTargetClient
    {
        /// <summary>
        /// Both are relative paths passed to the driver's SendPostCommandAsync; the reservation
        /// endpoint serves both create and remove, told apart by the action string in the request
        /// body.
        /// </summary>
        private const string ReservationEndpoint = "api/v1/reservation";
        private const string AudioClipEndpoint = "api/v1/audio-clip";

        private readonly IAudioProConfigurationService audioProConfigService = new AudioProConfigurationService();
        /// <summary>
        /// Binary semaphore guarding cachedSpeakerReservation; WaitAsync is used because a lock
        /// statement cannot span an await.
        /// </summary>
        private readonly SemaphoreSlim reservationLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// A cached reservation is reused only if more than this remains before expiry; e.g. one
        /// expiring in 4 minutes is replaced, one expiring in 6 minutes is reused.
        /// </summary>
        private readonly TimeSpan speakerReservationReuseMargin = TimeSpan.FromMinutes(5);

        /// <summary>
        /// At most one reservation is held; it is replaced when the target, site or options change,
        /// and forgotten after a NotFound reply from the driver.
        /// </summary>
        private ProSpeakerReservation cachedSpeakerReservation;

        public ProAudioTargetClient()
        {
            
        }

        public override AudioTargetCapabilities Capabilities
        {
            get { return AudioTargetCapabilities.VisualProfiles; }
        }

        public override IList<AudioVisualProfile> GetVisualProfiles()
        {
            try
            {
                // Profile ids are stored as strings but AudioVisualProfile takes an int; a
                // non-numeric id throws ArgumentException, which the catch below does not handle,
                // so the whole call fails.
                return audioProConfigService.VisualProfiles.Select(p =>
                {
                    if (!int.TryParse(p.Id, out int result))
                        throw new ArgumentException("Invalid Id", nameof(p));

                    return new AudioVisualProfile(
                        result,
                        p.Name,
                        p.TextMessage,
                        p.IsDefaultForPaging,
                        p.IsDefaultAndEnabledForPaging
                    );
                }).ToList();
            }
            catch (MilestoneItemStoreServiceException e)
            {
                // Store errors are logged and the method falls through to an empty list instead of
                // propagating.
                Log.Error("Error fetching Pro zones.", e);
            }

            return new List<AudioVisualProfile>();
        }

        public override IList<IAudioTarget> GetAllAudioTargets()
        {
            var audioTargets = new List<IAudioTarget>();

            try
            {
                // Each zone becomes one target whose speaker list starts empty and is filled only
                // once a reservation is made; camera ids that do not resolve in the configuration
                // are dropped.
                foreach (var audioProZone in audioProConfigService.Zones)
                {
                    var cameraIds = new List<FQID>();
                    foreach (var cameraId in audioProConfigService.GetCameraIdsForZone(audioProZone))
                    {
                        // Guid.Parse throws FormatException on a malformed id, and that exception
                        // is not caught here.
                        var cameraFqid = Configuration.Instance.GetItem(Guid.Parse(cameraId), Kind.Camera);
                        if (cameraFqid != null)
                            cameraIds.Add(cameraFqid.FQID);
                    }

                    audioTargets.Add(new ProAudioTarget(
                        audioProZone,
                        new List<FQID>(),
                        cameraIds)
                    );
                }
            }
            catch (MilestoneItemStoreServiceException e)
            {
                Log.Error("Error fetching Pro zones.", e);
            }

            return audioTargets;
        }

        public override Task<IList<IAudioTargetClip>> ListMediaClipsAsync(IAudioTarget audioTarget,
            CancellationToken ct = default)
        {
            try
            {
                // Clips come from the configuration, not from the target, so every Pro target
                // lists the same clips; no I/O is awaited, so the list is wrapped in a completed
                // task.
                return Task.FromResult<IList<IAudioTargetClip>>(
                    audioProConfigService.AudioFiles.Select<AudioProAudioFile, IAudioTargetClip>(audioFile =>
                    {
                        return new ProAudioTargetClip(audioFile);
                    }).ToList()
                );
            }
            catch (MilestoneItemStoreServiceException e)
            {
                Log.Error("Error fetching audio clips.", e);
                return Task.FromResult<IList<IAudioTargetClip>>(new List<IAudioTargetClip>());
            }
        }

        public override async Task StartAudioClipAsync(IAudioTarget audioTarget, IAudioTargetClip clip,
            AudioTargetPagingOptions options = null)
        {
            // Null options are normalized so the reservation cache can compare them with Equals.
            options = options ?? AudioTargetPagingOptions.Empty;

            // This check sits outside the try, so a wrong target type reaches the caller instead
            // of going through HandleAudioActionErrorAsync.
            if (!(audioTarget is ProAudioTarget proAudioTarget))
                throw new ArgumentException("audioTarget is not set or of type ProAudioTarget");

            try
            {
                var speakerReservation = await GetSpeakerReservationAsync(proAudioTarget, options);

                // Ensure the audio target contain current speakers in site.
                // Depending on if the Pro driver was updated during the client's lifetime,
                // or the client was started before the driver was installed, the target's
                // speakers selection may have become outdated.
                UpdateAudioTargetSpeakersFromReservation(proAudioTarget, speakerReservation);

                // The clip is triggered against the reservation id, so a reused reservation plays
                // without a new create request.
                await SendAudioClipToDriverAsync(speakerReservation, clip);
            }
            catch (Exception ex)
            {
                // Failures are logged and reported rather than rethrown, so the returned task
                // completes normally even when playback failed.
                Log.Error($"Start audio clip failed. {ex.Message} ({ex.GetType()})");
                await HandleAudioActionErrorAsync(ex, audioTarget);
            }
        }

        /// <inheritdoc />
        public override async Task TalkAsync(IAudioTarget audioTarget, AudioTargetPagingOptions options = null, CancellationToken cancellationToken = default)
        {
            options = options ?? AudioTargetPagingOptions.Empty;

            if (!(audioTarget is ProAudioTarget proAudioTarget))
                throw new ArgumentException("audioTarget is not set or of type ProAudioTarget");

            try
            {
                var speakerReservation = await GetSpeakerReservationAsync(proAudioTarget, options);

                // Ensure the audio target contain current speakers in site.
                // Depending on if the Pro driver was updated during the client's lifetime,
                // or the client was started before the driver was installed, the target's
                // speakers selection may have become outdated.
                UpdateAudioTargetSpeakersFromReservation(proAudioTarget, speakerReservation);

                // The remaining reservation lifetime bounds the talk; e.g. ExpiresUtc ten minutes
                // away gives a token that cancels after ten minutes.
                TimeSpan timeToLive = speakerReservation.ExpiresUtc - DateTime.UtcNow;
                if (timeToLive <= TimeSpan.Zero)
                    throw new TimeoutException("Speaker reservation expired");

                // Cancel when timed out or expired
                using (var reservationCts = new CancellationTokenSource(timeToLive))
                using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, reservationCts.Token))
                {
                    try
                    {
                        // The linked token fires on the caller's cancellation or on reservation
                        // expiry, whichever comes first.
                        await base.TalkAsync(audioTarget, options, linkedCts.Token);    
                    }
                    catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested) // Reservation expired
                    {
                        // The filter tells the two apart: if the caller did not cancel, the expiry
                        // timer did. The recursive call then finds the cached reservation under
                        // the time margin, replaces it with a new one and resumes. A caller
                        // cancellation instead reaches the outer catch.
                        Log.Debug("Speaker reservation expired during talk - renew reservation and continue");
                        await TalkAsync(audioTarget, options, cancellationToken);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Talk to audio target failed. {ex.Message} ({ex.GetType()})");
                await HandleAudioActionErrorAsync(ex, audioTarget);
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose cannot await, so the async reset runs on the thread pool and the caller
                // blocks until it finishes; exception types other than DeviceDriverException from
                // the reset leave Dispose.
                if (cachedSpeakerReservation != null)
                    Task.Run(() => ResetReservationOnDriverAsync(cachedSpeakerReservation)).GetAwaiter().GetResult();

                // The semaphore is disposed after the reset, so any later call that waits on it
                // throws ObjectDisposedException.
                reservationLock.Dispose();
            }

            base.Dispose(disposing);
        }
        
        private async Task<ProSpeakerReservation> CreateReservationAsync(ProAudioTarget proAudioTarget, AudioTargetPagingOptions options)
        {
            // The driver handle comes from the first VMS speaker of the zone's site; false here
            // means that speaker id did not resolve, which fails the action with the hardware
            // error resource.
            if (!TryGetDeviceDriverForZone(proAudioTarget, out var deviceDriver))
                throw new DeviceDriverException(Resources.AampHardwareError);

            const string endpoint = ReservationEndpoint;

            // The zone id is sent as the only target.
            var targetSpeakers = new List<string> {proAudioTarget.Id};
            // Visual profile disallowed gives False, allowed without a profile id gives True, and
            // allowed with an id gives TrueByProfile.
            var isVisualProfileEnabled = options.AllowVisualProfile
                ? options.VisualProfileId.HasValue ? VisualProfileEnabledMode.TrueByProfile : VisualProfileEnabledMode.True
                : VisualProfileEnabledMode.False;
            
            var content = JsonConvert.SerializeObject(
                new ReservationRequestData("create", targetSpeakers, Guid.Empty, isVisualProfileEnabled, options.VisualProfileId, options.CustomText));

            string jsonResponse = await deviceDriver.SendPostCommandAsync(endpoint, content);

            var responseData = JsonConvert.DeserializeObject<CreateReservationResponseData>(jsonResponse);
            responseData.EnsureSuccessStatusCode(endpoint);
            
            // VmsSpeakerChannel is kept as an index into the site's speaker id list, which
            // UpdateAudioTargetSpeakersFromReservation resolves.
            return new ProSpeakerReservation(responseData.ReservationId, responseData.ExpiresUtc, 
                responseData.VmsSpeakerChannel, proAudioTarget, deviceDriver, options);
        }

        private async Task SendAudioClipToDriverAsync(ProSpeakerReservation reservation, IAudioTargetClip clip)
        {
            const string endpoint = AudioClipEndpoint;

            // One clip id is sent, in a list, bound to the reservation id.
            var content = JsonConvert.SerializeObject(
                new TriggerAudioClipRequestData(reservation.Id, new List<string> {clip.ClipId}));

            string jsonResponse = await reservation.DeviceDriver.SendPostCommandAsync(endpoint, content);
            
            var responseData = JsonConvert.DeserializeObject<TriggerAudioClipResponseData>(jsonResponse);
            responseData.EnsureSuccessStatusCode(endpoint);

            // AampCode is the AAMP result inside the driver's reply; any value other than OK
            // raises AampApiException carrying that code, which HandleAudioActionErrorAsync turns
            // into the server error message.
            if (responseData.AampCode != HttpStatusCode.OK)
                throw new AampApiException(
                    $"Bad AAMP response code when trying to play clip: {responseData.AampCode}",
                    AampApiErrorType.HttpErrorStatus, responseData.AampCode.Value);
        }
        
        private async Task ResetReservationOnDriverAsync(ProSpeakerReservation reservation)
        {
            try
            {
                // We intentionally ignore the cancellation token here, since we want to ensure
                // reservation reset requests are not being cancelled willingly, e.g. when disposing.

                const string endpoint = ReservationEndpoint;
                // A remove request carries only the reservation id; every other field is null.
                var content = JsonConvert.SerializeObject(new ReservationRequestData("remove", null, reservation.Id, null, null, null));

                string jsonResponse = await reservation.DeviceDriver.SendPostCommandAsync(endpoint, content);
                JsonConvert.DeserializeObject<BaseResponseData>(jsonResponse).EnsureSuccessStatusCode(endpoint);
            }
            catch (DeviceDriverException e)
            {
                // Only DeviceDriverException is caught and logged; other exception types propagate
                // to the caller.
                Log.Error($"Failed to reset speaker reservation. {e.Message}");
            }
        }

        private bool TryGetDeviceDriverForZone(ProAudioTarget proAudioTarget, out IDeviceDriver deviceDriver)
        {
            // Use the first speaker in site as driver handle
            var vmsSpeakers = GetVmsSpeakerIdsForAudioTargetSite(proAudioTarget);
            // GetVmsSpeakerIdsForAudioTargetSite already throws on an empty list, so this check
            // guards only against a later change to that method.
            if (vmsSpeakers.Any())
            {
                var speaker = Configuration.Instance.GetItem(vmsSpeakers.First(), Kind.Speaker);
                if (speaker != null)
                {
                    // A new command sender is built on each call, addressed by the speaker's FQID.
                    deviceDriver = new DriverCommandSender(speaker.FQID);
                    return true;
                }
            }

            deviceDriver = null;
            return false;
        }

        private void UpdateAudioTargetSpeakersFromReservation(ProAudioTarget proAudioTarget, ProSpeakerReservation reservation)
        {
            // The channel from the driver indexes the site's speaker list; e.g. channel 2 picks
            // the third id. An out-of-range channel makes ElementAt throw
            // ArgumentOutOfRangeException, which the calling action reports.
            var speakerId = GetVmsSpeakerIdsForAudioTargetSite(proAudioTarget).ElementAt(reservation.VmsSpeakerChannel);
            var speakerItem = Configuration.Instance.GetItem(speakerId, Kind.Speaker);

            // Update speakers
            proAudioTarget.Speakers.Clear();
            // After Clear, the target holds exactly one speaker, the one on the reserved channel.
            proAudioTarget.Speakers.Add(speakerItem.FQID);
        }

        private List<Guid> GetVmsSpeakerIdsForAudioTargetSite(ProAudioTarget proAudioTarget)
        {
            // The site is matched by the zone's SiteId; a missing site and a site with no speakers
            // both end in InvalidOperationException.
            var vmsSpeakerIds = audioProConfigService.Sites
                .FirstOrDefault(s => s.Id == proAudioTarget.UnderlyingProZone.SiteId)?.SpeakerIds;

            if (vmsSpeakerIds == null || !vmsSpeakerIds.Any())
                throw new InvalidOperationException(
                    $"No VMS speakers found for site '{proAudioTarget.UnderlyingProZone.SiteId}' " +
                    "in Pro zone '" + proAudioTarget.UnderlyingProZone.Id + "'.");

            return vmsSpeakerIds ?? new List<Guid>();
        }

        private async Task<ProSpeakerReservation> GetSpeakerReservationAsync(ProAudioTarget proAudioTarget, AudioTargetPagingOptions options)
        {
            // The lock covers the whole check, reset and create sequence, including the awaited
            // create, so concurrent actions cannot create two reservations at once.
            await reservationLock.WaitAsync();
            try
            {
                // Use cached
                if (cachedSpeakerReservation != null && cachedSpeakerReservation.Id != Guid.Empty)
                {
                    var cachedZone = cachedSpeakerReservation.ProAudioTarget.UnderlyingProZone;

                    var underTimeMargin = cachedSpeakerReservation.ExpiresUtc - DateTime.UtcNow > speakerReservationReuseMargin;
                    // Equality here depends on AudioTargetPagingOptions.Equals; a different
                    // profile or text forces a new reservation.
                    var equalOptions = cachedSpeakerReservation.Options.Equals(options);
                    var sameSite = cachedZone.SiteId == proAudioTarget.UnderlyingProZone.SiteId;
                    var sameTarget = cachedSpeakerReservation.ProAudioTarget.Id == proAudioTarget.Id;
                    if (equalOptions && underTimeMargin && sameSite && sameTarget)
                        return cachedSpeakerReservation;

                    // Else remove it.
                    ResetReservationOnDriverAsync(cachedSpeakerReservation).Track(Tracker.Instance, "Reset speaker reservation");
                    cachedSpeakerReservation = null;
                }

                // Create new
                cachedSpeakerReservation = await CreateReservationAsync(proAudioTarget, options);
                return cachedSpeakerReservation;
            }
            finally
            {
                // Released in finally so a failed create does not leave the lock held.
                reservationLock.Release();
            }
        }

        /// <summary>
        /// Maps an action failure to a message and raises it through FireErrorOccurred; only
        /// unexpected kinds set trackError and are also sent to the tracker.
        /// </summary>
        private async Task HandleAudioActionErrorAsync(Exception ex, IAudioTarget audioTarget)
        {
            string message = ex.Message;
            bool trackError = false;
            switch (ex)
            {
                // Gateway and availability statuses get fixed messages and are not tracked,
                // NotFound also drops the cached reservation, and any other code is tracked.
                case AampDriverResponseException adre:

                    switch (adre.StatusCode)
                    {
                        case HttpStatusCode.NotFound:
                            // Clear reservation,
                            // staying in this state means later requests will always fail until a new reservation is created.
                            await ClearCachedReservationAsync();

                            message = string.Format(Resources.AampDriverErrorHttpCode, adre.StatusCode);
                            break;

                        case HttpStatusCode.ServiceUnavailable:
                            message = Resources.AampDriverErrorHttpCode503;
                            break;

                        case HttpStatusCode.BadGateway:
                        case HttpStatusCode.GatewayTimeout:
                            message = Resources.AampServerNotAvailable;
                            break;

                        default:
                            trackError = true;
                            message = string.Format(Resources.AampDriverErrorHttpCode, adre.StatusCode);
                            break;
                    }

                    break;

                case AampApiException apiException:
                    // StatusCode is 0 when the exception was built without one, and the message
                    // then shows that value.
                    message = string.Format(Resources.AampServerErrorHttpCode, apiException.StatusCode);
                    break;

                case DriverCommandException driverException:

                    switch (driverException.ResponseStatus)
                    {
                        // An unreachable recording server gets its own untracked message; any
                        // other driver status is tracked.
                        case ResponseStatus.RemoteServerUnavailable:
                            message = Resources.RecordingServerNotAvailable;
                            break;

                        default:
                            trackError = true;
                            message = string.Format(Resources.AampDriverError, driverException.ResponseStatus);
                            break;
                    }

                    break;

                default:
                    // Any other exception keeps its own message and is tracked, including
                    // OperationCanceledException from a caller cancelling a talk and the
                    // InvalidOperation or ArgumentOutOfRange exceptions raised while resolving
                    // speakers.
                    trackError = true;
                    break;
            }
            
            FireErrorOccurred(message, audioTarget);

            if (trackError)
                Tracker.Instance.TrackError("Aamp Audio Action Error", ex);
        }

        /// <summary>
        /// This runs from error handling after GetSpeakerReservationAsync has released the lock, so
        /// the wait does not deadlock; the reservation is only forgotten, and no remove request is
        /// sent.
        /// </summary>
        private async Task ClearCachedReservationAsync()
        {
            await reservationLock.WaitAsync();
            cachedSpeakerReservation = null;
            reservationLock.Release();
        }
    }

    /// <summary>
    /// A bundle of a reservation ID along with the set of speakers that are associated with it.
    /// </summary>
    internal class ProSpeakerReservation
    {
        /// <summary>
        /// Target and driver must be non-null; null options become Empty, matching the
        /// normalization in the action methods so the cache comparison stays consistent.
        /// </summary>
        public ProSpeakerReservation(
            Guid id,
            DateTime expiresUtc,
            int vmsSpeakerChannel,
            ProAudioTarget proAudioTarget,
            IDeviceDriver deviceDriver,
            AudioTargetPagingOptions options)
        {
            Id = id;
            ExpiresUtc = expiresUtc;
            VmsSpeakerChannel = vmsSpeakerChannel;
            ProAudioTarget = proAudioTarget ?? throw new ArgumentNullException(nameof(proAudioTarget));
            DeviceDriver = deviceDriver ?? throw new ArgumentNullException(nameof(deviceDriver));
            Options = options ?? AudioTargetPagingOptions.Empty;
        }

        /// <summary>
        /// Guid.Empty here is treated as no reservation by the cache check.
        /// </summary>
        public Guid Id { get; }
        public DateTime ExpiresUtc { get; }
        public int VmsSpeakerChannel { get; }
        public ProAudioTarget ProAudioTarget { get; }
        public IDeviceDriver DeviceDriver { get; }
        public AudioTargetPagingOptions Options { get; }

    }

    /// <summary>
    /// Wrapper for pre-set audio files from the VMS.
    /// </summary>
    internal class ProAudioTargetClip : IAudioTargetClip
    {
        private readonly AudioProAudioFile audioFile;
        
        /// <summary>
        /// The wrapped file is stored without a null check, and Name and ClipId read through to it
        /// on each access.
        /// </summary>
        public ProAudioTargetClip(AudioProAudioFile audioFile)
        {
            this.audioFile = audioFile;
        }

        /// <inheritdoc />
        public string Name => audioFile.Name;
        
        /// <inheritdoc />
        public string ClipId => audioFile.Id;

        internal AudioProAudioFile UnderlyingAudioFile => audioFile;
    }
}
