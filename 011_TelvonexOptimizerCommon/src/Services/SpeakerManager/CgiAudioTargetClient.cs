/*
 * Lists and plays stored media clips on speakers reached through CGI requests sent by
 * DriverCommandSender, and leaves the target list to subclasses. Both operations first query each
 * accessible speaker with ListClipsOnSpeakerAsync. That method retries a failed parse and reports
 * most failures through the error event, handing back null or an empty list. ListMediaClipsAsync
 * returns the clips shared by every speaker that responded. StartAudioClipAsync plays the chosen
 * clip, matched by name, on each speaker that has it.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    [Localizable(false)]
    public abstract class CgiAudioTargetClient : BaseAudioTargetClient
    {
        private readonly string mediaclipCgiPath = "telvonex-cgi/mediaclip.cgi";
        private readonly string paramCgiPath = "telvonex-cgi/param.cgi";
        private readonly string playClipPath = "action=play&clip={0}";
        private readonly string listClipsPath = "action=list&group=MediaClip";
        /// <summary>
        /// Bounds the retry loop in ListClipsOnSpeakerAsync; only the clip-parse failure leads to
        /// another attempt, so each speaker gets at most four queries.
        /// </summary>
        private const int ListMediaClipsReconnectionAttempts = 4;

        /// <summary>
        /// Keeps the clips found on every speaker that answered. Example: with three speakers, the
        /// first reports A and B, the second reports A, and the third returns null. speakerCount
        /// drops to 2, so A (count 2) is kept and B (count 1) is dropped. A speaker that returns an
        /// empty list still counts and so filters every clip out; if all speakers fail, the result
        /// is empty.
        /// </summary>
        public override async Task<IList<IAudioTargetClip>> ListMediaClipsAsync(IAudioTarget audioTarget, CancellationToken ct = default)
        {
            var speakerItems = GetAccessibleSpeakerItems(audioTarget);
            var speakerCount = speakerItems.Count;
            // Clips compare by name, so same-named clips from different speakers share one key,
            // and that key carries the Number from the first speaker that reported it.
            var mediaClipCount = new Dictionary<MediaClip, int>();

            foreach (var speakerItem in speakerItems)
            {
                // Checked only between speakers; a query that is already running is not
                // interrupted.
                ct.ThrowIfCancellationRequested();
                var mediaClipResultList = await ListClipsOnSpeakerAsync(speakerItem, audioTarget);

                if (mediaClipResultList != null)
                {
                    foreach (var mediaClip in mediaClipResultList)
                    {
                        mediaClipCount[mediaClip] =
                            mediaClipCount.ContainsKey(mediaClip) ? mediaClipCount[mediaClip] + 1 : 1;
                    }
                }
                else
                {
                    // If we failed to retrieve clips from a speaker, reduce the expected
                    // count so that clips already common to other speakers are not
                    // silently dropped by the intersection filter below.
                    speakerCount--;
                }
            }

            ct.ThrowIfCancellationRequested();
            return mediaClipCount.Keys
                .Where(k => mediaClipCount[k] >= speakerCount)
                .Select(clip => (IAudioTargetClip)new CgiAudioTargetClip(clip))
                .ToArray();
        }

        /// <summary>
        /// Accepts only clips made by this client. All speakers are queried first, and those that
        /// return null are skipped. Each speaker holding a clip of the same name is then told to
        /// play it, one speaker at a time.
        /// </summary>
        public override async Task StartAudioClipAsync(IAudioTarget audioTarget, IAudioTargetClip clip, AudioTargetPagingOptions options = null)
        {
            options = options ?? AudioTargetPagingOptions.Empty;

            var cgiClip = clip as CgiAudioTargetClip;
            if (cgiClip == null)
                throw new ArgumentException("Expected a legacy media clip.", nameof(clip));

            var speakerItems = GetAccessibleSpeakerItems(audioTarget);
            var legacyClip = cgiClip.UnderlyingClip;
            var clipsOnDevice = new Dictionary<FQID, List<MediaClip>>();

            // Get all clips on target speakers
            foreach (var speakerItem in speakerItems)
            {
                var mediaClipResultList = await ListClipsOnSpeakerAsync(speakerItem, audioTarget);
                if (mediaClipResultList != null)
                {
                    clipsOnDevice[speakerItem.FQID] = mediaClipResultList;
                }
            }

            // Play corresponding media clip on speaker if there is one
            foreach (var speakerItem in speakerItems)
            {
                if (clipsOnDevice.ContainsKey(speakerItem.FQID))
                {
                    try
                    {
                        var clipIndex = clipsOnDevice[speakerItem.FQID].IndexOf(legacyClip);

                        if (clipIndex >= 0)
                        {
                            // Uses the speaker's own instance so that its own clip number is sent,
                            // since one name can sit at different numbers on different speakers;
                            // for number 3 the query is action=play&clip=3.
                            var matchedClip = clipsOnDevice[speakerItem.FQID][clipIndex];
                            IDeviceDriver driver = new DriverCommandSender(speakerItem.FQID);
                            await driver.SendGetCommandAsync(mediaclipCgiPath, string.Format(playClipPath, matchedClip.Number));
                        }
                    }
                    catch (DeviceDriverException ex)
                    {
                        // An HTTP error status becomes the localized play-clip message, and other
                        // driver errors pass on their own text. Exceptions that are not
                        // DeviceDriverException leave the method and stop the remaining speakers.
                        if (ex is DriverCommandException driverException && driverException.ResponseStatus == ResponseStatus.HttpErrorCode)
                        {
                            FireErrorOccurred(Resources.SpeakerPlayClipError, audioTarget);
                        }
                        else
                        {
                            FireErrorOccurred(ex.Message, audioTarget);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the parsed list, an empty list when the path is not found, or null after a
        /// driver error, a service fault, or when every attempt has failed to parse.
        /// </summary>
        private async Task<List<MediaClip>> ListClipsOnSpeakerAsync(Item speakerItem, IAudioTarget audioTarget)
        {
            for (var i = 0; i < ListMediaClipsReconnectionAttempts; i++)
            {
                try
                {
                    IDeviceDriver driver = new DriverCommandSender(speakerItem.FQID);
                    var result = await driver.SendGetCommandAsync(paramCgiPath, listClipsPath);

                    // An empty response raises NoConnection but still falls through to parsing,
                    // which yields an empty list, so the speaker counts as having no clips.
                    if (string.IsNullOrEmpty(result))
                    {
                        FireErrorOccurred(AudioErrors.NoConnection, audioTarget);
                    }

                    return MediaClip.CreateMediaClips(result);
                }
                catch (DeviceDriverException ex)
                {
                    FireErrorOccurred(ex.Message, audioTarget);
                    return null;
                }
                catch (PathNotFoundMIPException serverCommandError)
                {
                    // Only logged; the empty list is returned without raising an error event.
                    Log.Error(serverCommandError.Message, serverCommandError);

                    // Revert to old behavior
                    return new List<MediaClip>();
                }
                catch (System.ServiceModel.FaultException)
                {//Currently hotfixed
                    FireErrorOccurred(Resources.SpeakerAccessDenied, audioTarget);
                    return null;
                }
                catch (Exception ex)
                {
                    // Matched by message text, which equals the exception CreateNewMediaClip
                    // throws when neither clip pattern matches a group of lines.
                    if (ex.Message == AudioErrors.EmptyMediaClipBug)
                    {
                        //Failed to parse mediaclip information. Try another connection attempt.
                        continue;
                    }

                    if (IsHotFixError(ex))
                    {
                        //Speakers with missing servers will throw an access denied exception until it is reconnected.
                        FireErrorOccurred(ex.Message, audioTarget);
                        return new List<MediaClip>();
                    }

                    throw;
                }
            }

            // Reached only after every attempt failed to parse; null makes ListMediaClipsAsync
            // lower its expected speaker count and makes StartAudioClipAsync skip the speaker.
            return null;
        }

        /// <summary>
        /// Since the app is in run time and we can not recompile the mip sdk there is a hot fix in the operator client side.
        /// This hot fix might break in future releases. The intermittent error was fixed in mip sdk 2021 r2.
        /// </summary>
        private bool IsHotFixError(Exception ex)
        {
            return ex.Message.ToLowerInvariant().Contains("guid") && ex is System.ServiceModel.FaultException;
        }
    }
}
