/*
 * Subclasses supply the target list, clip listing and clip playback, while this class runs live
 * talk through the platform's outgoing speaker controllers. TalkAsync resolves a target's speakers
 * to configuration items, builds one controller per item, starts transmission on the connected
 * ones, waits for cancellation and then stops them. The live set of controllers sits in
 * activeControllers under controllersLock. Building a new set disposes the previous one first, so
 * a second talk session tears down the first session's controllers. Errors reach callers through
 * OnAudioActionError, and audio levels through OnAudioMeterChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Properties;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using VideoOS.Platform.Data;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    public abstract class BaseAudioTargetClient : IAudioTargetClient, IDisposable
    {
        [Localizable(false)]
        private const string OutgoingAudioErrorSendingAudioToSpeaker = "OutgoingAudioErrorSendingAudioToSpeaker";

        /// <summary>
        /// Guards reads and swaps of activeControllers, which TalkAsync's cleanup,
        /// CreateOutgoingSpeakerControllers and DisposeControllers may do from different threads.
        /// </summary>
        private readonly object controllersLock = new object();
        /// <summary>
        /// Replaced as a whole rather than edited, so the dictionary's identity tells which talk
        /// session owns the controllers.
        /// </summary>
        private Dictionary<FQID, OutgoingSpeakerController> activeControllers = new Dictionary<FQID, OutgoingSpeakerController>();
        public abstract IList<IAudioTarget> GetAllAudioTargets();

        public abstract Task<IList<IAudioTargetClip>> ListMediaClipsAsync(IAudioTarget audioTarget, CancellationToken ct = default);

        public abstract Task StartAudioClipAsync(IAudioTarget audioTarget, IAudioTargetClip clip, AudioTargetPagingOptions options = null);

        public event OutgoingSpeakerController.OutgoingAudioMeterEventHandler OnAudioMeterChanged;
        public event EventHandler<AudioActionErrorEventArgs> OnAudioActionError;

        public virtual AudioTargetCapabilities Capabilities => AudioTargetCapabilities.None;

        /// <summary>
        /// Calls GetAllAudioTargets afresh on every call and keeps the targets that list a camera
        /// with the given ObjectId; the list is empty when none match.
        /// </summary>
        public IList<IAudioTarget> GetAudioTargetsForCamera(Guid cameraObjectId)
        {
            return GetAllAudioTargets().Where(target => target.Cameras.Any(c => c.ObjectId == cameraObjectId)).ToList();
        }

        public virtual IList<AudioVisualProfile> GetVisualProfiles()
        {
            return new List<AudioVisualProfile>();
        }

        /// <summary>
        /// Completes only after the token is cancelled; with the default token nothing ends the
        /// wait, so callers stop a session by cancelling.
        /// </summary>
        public virtual async Task TalkAsync(IAudioTarget audioTarget, AudioTargetPagingOptions options = null,
            CancellationToken cancellationToken = default)
        {
            options = options ?? AudioTargetPagingOptions.Empty;

            var speakerItems = GetAccessibleSpeakerItems(audioTarget);
            var speakerControllerDictionary = CreateOutgoingSpeakerControllers(speakerItems, audioTarget);
            // The query is deferred, so Connected is read again when the query is enumerated for
            // stopping.
            var connectedControllers = speakerControllerDictionary.Values.Where(osc => osc.Connected);

            try
            {
                await Task.WhenAll(connectedControllers.Select(osc => Task.Run(() => osc.TransmitStart())));

                // Cancellation sets a result rather than cancelling the task, so the await returns
                // normally and no OperationCanceledException leaves the method.
                var tcs = new TaskCompletionSource<bool>();
                using (cancellationToken.Register(() => tcs.TrySetResult(true)))
                    await tcs.Task;
            }
            finally
            {
                // Stopping runs even if the start or the wait throws, so speakers are never left
                // transmitting; disposing is skipped when a newer session already replaced them.
                await Task.WhenAll(connectedControllers.Select(osc => Task.Run(() => osc.TransmitStop())));
                lock (controllersLock)
                {
                    // A newer session has already disposed this session's controllers through
                    // DisposeControllers when it built its own.
                    if (ReferenceEquals(activeControllers, speakerControllerDictionary))
                        DisposeControllers();
                }
            }
        }

        #region IDisposable Support

        private bool disposedValue;

        /// <summary>
        /// Follows the dispose pattern; disposedValue turns repeat calls into no-ops, and only the
        /// disposing path releases the controllers.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    DisposeControllers();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Raises the error event synchronously on the calling thread; nothing happens when there
        /// are no subscribers.
        /// </summary>
        protected void FireErrorOccurred(string error, IAudioTarget audioTarget)
        {
            OnAudioActionError?.Invoke(this, new AudioActionErrorEventArgs(error, audioTarget));
        }

        protected void RaiseAudioMeterChanged(object sender, OutgoingSpeakerController.OutgoingAudioMeterEventArgs e)
        {
            OnAudioMeterChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Drops speakers that the configuration cannot resolve, so the result can be shorter than
        /// audioTarget.Speakers, or empty.
        /// </summary>
        protected List<Item> GetAccessibleSpeakerItems(IAudioTarget audioTarget)
        {
            return audioTarget.Speakers
                .Select(s => Configuration.Instance.GetItem(s))
                .Where(i => i != null)
                .ToList();
        }

        [Localizable(false)]
        private static void FillServerSchemeIfNull(ServerId serverId)
        {
            try
            {
                //Runtime bug in mip sdk callclient stream.
                //Override to fix
                if (string.IsNullOrEmpty(serverId.ServerScheme))
                {
                    serverId.ServerScheme = "http";
                }
            }
            catch (MissingFieldException)
            {
            }
        }

        /// <summary>
        /// Disposes the previous set first, then builds one controller per item. A failure on one
        /// speaker raises its message as an error, disposes that controller and moves on, so the
        /// result holds only controllers whose setup finished. The new dictionary is published
        /// under the lock before it is returned.
        /// </summary>
        private Dictionary<FQID, OutgoingSpeakerController> CreateOutgoingSpeakerControllers(List<Item> speakerItems,
            IAudioTarget audioTarget)
        {
            DisposeControllers();

            var newControllers = new Dictionary<FQID, OutgoingSpeakerController>();
            foreach (var item in speakerItems)
            {
                var speaker = new OutgoingSpeakerController { DoRetryConnect = true };
                try
                {
                    // Reset the outgoing controller instance to let it establish a fresh connection
                    speaker.Close();
                    speaker.Init(ClientControl.Instance.GeneratePcAudioRecorder());
                    FillServerSchemeIfNull(item.FQID.ServerId);
                    speaker.Connect(item.FQID);

                    speaker.OutgoingAudioMeterEvent += (o, e) => RaiseAudioMeterChanged(o, e);
                    speaker.OutgoingAudioErrorTextEvent += (o, e) =>
                    {
                        var error = ((OutgoingSpeakerController)o).OutgoingAudioErrorText;
                        // Only this error text is logged and shown to users, as the localized
                        // transmit error; other error texts are ignored here.
                        if (error == OutgoingAudioErrorSendingAudioToSpeaker)
                        {
                            FireErrorOccurred(Resources.AudioTransmitError, audioTarget);
                            Log.Error(error);
                        }
                    };

                    newControllers[item.FQID] = speaker;
                }
                catch (Exception ex)
                {
                    FireErrorOccurred(ex.Message, audioTarget);
                    speaker.Dispose();
                }
            }

            lock (controllersLock)
            {
                activeControllers = newControllers;
            }

            return newControllers;
        }

        /// <summary>
        /// Swaps in an empty dictionary under the lock and disposes the old controllers outside it,
        /// so a slow disposal does not block other callers. A failing Dispose is logged, and the
        /// remaining controllers are still disposed.
        /// </summary>
        private void DisposeControllers()
        {
            Dictionary<FQID, OutgoingSpeakerController> controllersToDispose;
            lock (controllersLock)
            {
                controllersToDispose = activeControllers;
                activeControllers = new Dictionary<FQID, OutgoingSpeakerController>();
            }

            foreach (var controller in controllersToDispose.Values)
            {
                try
                {
                    controller.Dispose();
                }
                catch (Exception ex)
                {
                    Log.Error("Error disposing OutgoingSpeakerController", ex);
                }
            }
        }
    }
}
