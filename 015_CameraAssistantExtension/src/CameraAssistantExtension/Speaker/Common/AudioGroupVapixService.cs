/*
 * Manages audio clips and volume on a group of network speakers by sending CGI requests through a
 * device driver for each speaker. Listing clips across speakers fills the clipsOnDevice cache.
 * RemoveClipOnSpeakersAsync reads that cache to find each speaker's own clip number, so a group
 * listing must run before a removal. Volume changes first read the speaker's gain definitions and
 * then post the level that the requested percentage maps to. Device failures are mostly reported
 * through OnErrorOccurred with the speaker's FQID rather than thrown; exceptions that are neither
 * driver errors nor the recognised guid fault propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using CameraAssistantExtension.Common;
using VideoOS.Platform;
using VideoOS.Platform.Data;

namespace CameraAssistantExtension.Speaker.Common
{
    [Localizable(false)]
    class AudioGroupVapixService
    {
        /// <summary>
        /// Upload and remove requests go to the media clip CGI; listing clips, reading gain
        /// definitions and setting the gain go to the parameter CGI.
        /// </summary>
        private readonly string mediaclipCgiPath = "telvonex-cgi/mediaclip.cgi";
        private readonly string paramCgiPath = "telvonex-cgi/param.cgi";
        private readonly string listClipsPath = "action=list&group=MediaClip";
        /// <summary>
        /// The placeholder is filled with a gain level string taken from OutputGain.DB, not with a
        /// percentage.
        /// </summary>
        private readonly string adjustVolumePath = "action=update&AudioSource.A0.OutputGain={0}";
        private readonly string uploadClipPath = "action=upload&media=audio&name={0}";
        /// <summary>
        /// The same boundary must appear in formContentType and in the body built by
        /// GetByteDataFromMediaClip, or the multipart body cannot be split into its parts.
        /// </summary>
        private const string MultipartBoundary = "----------------------------MineNoMediaClipBoundary";
        private readonly string formContentType = "multipart/form-data; boundary=" + MultipartBoundary;

        // One request to grab the installed clips on each speaker. These could differ.
        private readonly IDictionary<FQID, List<MediaClip>> clipsOnDevice = new Dictionary<FQID, List<MediaClip>>();
        private readonly IDictionary<FQID, OutgoingSpeakerController> outgoingSpeakerControllers = new Dictionary<FQID, OutgoingSpeakerController>();

        /// <summary>
        /// Retries apply only to the empty media clip error; every other outcome of
        /// ListClipsOnSpeakerAsync returns on its first attempt.
        /// </summary>
        private const int ListMediaClipsReconnectionAttempts = 4;

        /// <summary>
        /// Raised with the AudioException as sender and EventArgs.Empty, so handlers must cast the
        /// sender to read the error and the speaker.
        /// </summary>
        public event EventHandler OnErrorOccurred;

        /// <summary>
        /// Adjust the volume on the specified speakers that belong to this audio group
        /// </summary>
        /// <param name="newVolume">New amount in percentage between 0 and 100.</param>
        public async Task AdjustVolumeAsync(int newVolume, List<FQID> speakers)
        {
            // Speakers are handled one at a time; an exception that is neither a driver error nor
            // the guid fault escapes, and the remaining speakers are not adjusted.
            foreach (FQID speaker in speakers)
            {
                OutputGain outputGain = await GetOutputGainAsync(speaker);
                // A null gain means GetOutputGainAsync has already raised an error for this
                // speaker, so it is skipped without another report.
                if (outputGain != null)
                {
                    try
                    {
                        // Setting the percentage picks the nearest entry of the device's level
                        // list, so newVolume must lie between 0 and 100 or the index falls outside
                        // the list; with five levels, 60 maps to index round(2.4) = 2.
                        outputGain.Percentage = newVolume;

                        var deviceDriver = CameraAssistantDeviceDriverFactory.GetCompatibleDriverFromDevice(speaker);
                        await deviceDriver.SendPostCommandAsync(paramCgiPath, string.Format(adjustVolumePath, outputGain.DB.ToString()));
                    }
                    catch (DeviceDriverException ex)
                    {
                        ErrorOccurred(new AudioException
                        {
                            CaughtException = ex,
                            SpeakerFqid = speaker
                        });
                    }
                    catch (Exception ex)
                    {
                        if (TryHandleHotFixException(ex, speaker, out AudioException hotFixException))
                        {
                            ErrorOccurred(hotFixException);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            foreach (OutgoingSpeakerController mediaController in this.outgoingSpeakerControllers.Values)
            {
                mediaController.Dispose();
            }
        }

        public async Task<int> GetVolumeForSpeakerAsync(FQID speaker)
        {
            OutputGain outputGain = await GetOutputGainAsync(speaker);
            // An unreachable or unreadable speaker reports 0, which callers cannot tell apart from
            // a speaker set to its lowest level.
            return (outputGain != null ? outputGain.Percentage : 0);
        }

        public async Task<MediaClip[]> ListClipsOnSpeakersAsync(List<FQID> speakers, CancellationToken ct = default, bool includeClipsOnAnySpeaker = false)
        {
            // Speakers whose listing returns null are taken off this count, so a clip only needs
            // to be on every reachable speaker to count as complete.
            int speakerCount = speakers.Count;
            // Clips are counted by MediaClip equality, so the first instance seen becomes the key,
            // and the partial flag is later set on that instance.
            var mediaClipCount = new Dictionary<MediaClip, int>();

            foreach (FQID speaker in speakers)
            {
                ct.ThrowIfCancellationRequested();
                List<MediaClip> clips = await ListClipsOnSpeakerAsync(speaker);
                if (clips != null)
                {
                    // This cache is the only source RemoveClipOnSpeakersAsync uses to find
                    // per-speaker clip numbers.
                    clipsOnDevice[speaker] = clips;

                    foreach (var mediaClip in clips)
                    {
                        if (mediaClipCount.ContainsKey(mediaClip))
                        {
                            mediaClipCount[mediaClip]++;
                        }
                        else
                        {
                            mediaClipCount[mediaClip] = 1;
                        }
                    }
                }
                else
                {
                    // An empty list still counts as a reachable speaker; only null lowers
                    // speakerCount.
                    speakerCount--;
                }
            }

            if (ct.IsCancellationRequested)
            {
                ct.ThrowIfCancellationRequested();
            }

            // Example: three speakers with one unreachable give speakerCount 2; a clip found on
            // both others stays complete, while one found on a single speaker is flagged as
            // partial.
            mediaClipCount.Keys.Where(k => mediaClipCount[k] < speakerCount).ToList().ForEach(k => k.IsPartiallyUploaded = true);

            // With this flag set, partial clips are returned too; otherwise only clips present on
            // all reachable speakers are returned.
            if (includeClipsOnAnySpeaker)
            {
                return mediaClipCount.Keys.ToArray();
            }
            else
            {
                return mediaClipCount.Keys.Where(k => !k.IsPartiallyUploaded).ToArray();
            }
        }

        public Task RemoveClipOnSpeakersAsync(MediaClip clip, List<FQID> speakers)
        {
            List<Task> removeClipOnSpeakersTasks = new List<Task>();
            foreach (FQID speakerFQID in speakers)
            {
                // Speakers without a cached listing are skipped, as are speakers lacking a clip
                // with the same name.
                if (clipsOnDevice.TryGetValue(speakerFQID, out List<MediaClip> mediaClips))
                {
                    // The match is by name because removal addresses the clip by the number it has
                    // on this particular speaker.
                    MediaClip matchingClip = mediaClips.FirstOrDefault(c => c.Name == clip.Name);
                    if (matchingClip != null)
                    {
                        removeClipOnSpeakersTasks.Add(RemoveClipOnSpeakerAsync(speakerFQID, matchingClip.Number));
                    }
                }
            }

            // Removals run concurrently; each reports its own driver failures through
            // ErrorOccurred, so the combined task faults only for rethrown exceptions.
            return Task.WhenAll(removeClipOnSpeakersTasks);
        }

        public Task UploadClipOnSpeakersAsync(string directory, string clipName, List<FQID> speakers)
        {
            // Select is lazy; WhenAll enumerates it once, which starts every upload concurrently.
            IEnumerable<Task> tasks = speakers.Select(id => UploadClipOnSpeakerAsync(id, directory, clipName));
            return Task.WhenAll(tasks);
        }

        protected internal void ErrorOccurred(AudioException audioException)
        {
            OnErrorOccurred?.Invoke(audioException, EventArgs.Empty);
        }

        /// <summary>
        /// Returns null when the speaker is unreachable, disconnected, denied access or still
        /// failing after all retries, and an empty list for a missing path or the guid fault;
        /// callers treat only null as an unreachable speaker.
        /// </summary>
        protected internal async Task<List<MediaClip>> ListClipsOnSpeakerAsync(FQID id)
        {
            // The audio group can be temporary unreachable. To ensure that the speaker is truly unreachable
            // we try to connect a few times.
            for (int connectionAttempts = 0; connectionAttempts < ListMediaClipsReconnectionAttempts; connectionAttempts++)
            {
                try
                {
                    var deviceDriver = CameraAssistantDeviceDriverFactory.GetCompatibleDriverFromDevice(id);
                    string response = await deviceDriver.SendGetCommandAsync(this.paramCgiPath, this.listClipsPath);
                    // An empty response raises a no-connection error but is still handed to the
                    // parser below rather than returned as null.
                    if (string.IsNullOrEmpty(response))
                    {
                        this.ErrorOccurred(new AudioException
                        {
                            CaughtException = new Exception(AudioErrors.NoConnection),
                            SpeakerFqid = id
                        });
                    }

                    return MediaClip.CreateMediaClips(response);
                }
                catch (DeviceDriverException e)
                {
                    this.ErrorOccurred(new AudioException
                    {
                        CaughtException = e,
                        Error = ErrorTypes.Disconnected,
                        SpeakerFqid = id
                    });
                    return null;
                }
                catch (PathNotFoundMIPException e)
                {
                    // A missing path is only logged, with no ErrorOccurred call.
                    Log.Error(e.Message, e);
                    return new List<MediaClip>();
                }
                catch (FaultException)
                {
                    this.ErrorOccurred(new AudioException
                    {
                        CaughtException = new Exception("Access denied."),
                        Error = ErrorTypes.AccessDenied,
                        SpeakerFqid = id
                    });
                    return null;
                }
                catch (Exception ex)
                {
                    // This exact message is the only one retried; after the fourth such failure
                    // the loop ends and null is returned.
                    if (ex.Message == AudioErrors.EmptyMediaClipBug)
                    {
                        // try again
                        continue;
                    }

                    if (TryHandleHotFixException(ex, id, out AudioException hotFixException))
                    {
                        this.ErrorOccurred(hotFixException);
                        return new List<MediaClip>();
                    }

                    throw;
                }
            }

            return null;
        }

        protected internal async Task UploadClipOnSpeakerAsync(FQID id, string directory, string clipName)
        {
            try
            {
                // Queries the speaker directly instead of reading clipsOnDevice, so the duplicate
                // check sees the speaker's current clips; this listing does not update the cache.
                List<MediaClip> clipsOnSpeaker = await ListClipsOnSpeakerAsync(id);
                // Null means ListClipsOnSpeakerAsync has already reported the problem.
                if (clipsOnSpeaker == null)
                {
                    return;
                }

                bool clipAlreadyUploaded = clipsOnSpeaker.Any(c => c.Name == Path.GetFileNameWithoutExtension(clipName));
                if (clipAlreadyUploaded)
                {
                    return;
                }

                // The form part inside this body carries the full file name with extension, while
                // the query string below carries the name without it.
                byte[] data = GetByteDataFromMediaClip(directory, clipName);
                DeviceDriver deviceDriver = new DeviceDriver(NetworkDeviceFactory.Create(id));
                var clipNameWithoutExtension = Path.GetFileNameWithoutExtension(clipName);
                // Upload is addressed by the name without extension, which the duplicate check
                // above also compares against listed names.
                string response = await deviceDriver.SendPostCommandAsync(this.mediaclipCgiPath, string.Format(this.uploadClipPath, clipNameWithoutExtension), data, this.formContentType);
                if (string.IsNullOrEmpty(response))
                {
                    this.ErrorOccurred(
                        new AudioException
                        {
                            CaughtException = new Exception(AudioErrors.NoConnection),
                            SpeakerFqid = id
                        });
                }
            }
            catch (DeviceDriverException e)
            {
                var audioException = new AudioException
                {
                    CaughtException = e,
                    SpeakerFqid = id
                };

                // A full storage is flagged as minor so handlers can treat it apart from other
                // failed uploads; the two cases are tracked as separate events.
                if (e.Message == AudioErrors.FullStorage)
                {
                    audioException.IsMinor = true;
                    Tracker.Instance.TrackEvent("Storage Full On Speaker");
                }
                else
                {
                    Tracker.Instance.TrackEvent("Failed Upload Audio Clip");
                }

                this.ErrorOccurred(audioException);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private byte[] GetByteDataFromMediaClip(string directory, string clipName)
        {
            // The file path is formed by joining directory and clipName with a backslash.
            byte[] mediaClipByteArray = File.ReadAllBytes(directory + "\\" + clipName);
            // Layout: boundary line, part headers naming the clip, a blank line, then the raw file
            // bytes and a closing boundary ending in two dashes.
            string mediaClipHeader = "--" + MultipartBoundary +
                "\r\nContent-Disposition: form-data; name=\"" + clipName +
                "\"; filename=\"" + clipName +
                "\"\r\nContent-Type: audio/basic\r\n\r\n";

            string mediaClipFooter = "\r\n--" + MultipartBoundary + "--\r\n";

            byte[] mediaClipHeaderByteArray = Encoding.ASCII.GetBytes(mediaClipHeader);
            byte[] mediaClipFooterByteArray = Encoding.ASCII.GetBytes(mediaClipFooter);
            // Example: a 150-byte header, an 8000-byte file and a 60-byte footer give an 8210-byte
            // buffer, with the file at offset 150 and the footer at offset 8150.
            byte[] dataValueBuffer = new byte[mediaClipHeaderByteArray.Length + mediaClipByteArray.Length + mediaClipFooterByteArray.Length];

            Buffer.BlockCopy(mediaClipHeaderByteArray, 0, dataValueBuffer, 0, mediaClipHeaderByteArray.Length);
            Buffer.BlockCopy(mediaClipByteArray, 0, dataValueBuffer, mediaClipHeaderByteArray.Length, mediaClipByteArray.Length);
            Buffer.BlockCopy(
                mediaClipFooterByteArray, 0,
                dataValueBuffer, mediaClipHeaderByteArray.Length + mediaClipByteArray.Length,
                mediaClipFooterByteArray.Length);

            return dataValueBuffer;
        }

        private async Task<OutputGain> GetOutputGainAsync(FQID speaker)
        {
            try
            {
                var deviceDriver = CameraAssistantDeviceDriverFactory.GetCompatibleDriverFromDevice(speaker);
                // Asks for the output gain parameter definition as an XML schema; its entries list
                // the allowed levels in order and the parameter's value attribute holds the
                // current level.
                string xml = await deviceDriver
                    .SendGetCommandAsync(
                        this.paramCgiPath,
                        "action=listdefinitions&listformat=xmlschema&group=root.AudioSource.A0.OutputGain");

                if (string.IsNullOrEmpty(xml))
                {
                    this.ErrorOccurred(new AudioException
                    {
                        CaughtException = new Exception(AudioErrors.NoConnection),
                        SpeakerFqid = speaker
                    });
                    return null;
                }

                XDocument xdoc = XDocument.Parse(xml);
                XNamespace nsp = XNamespace.Get("http://www.telvonex.com/ParameterDefinitionsSchema");

                IEnumerable<XElement> entries = xdoc
                    .Root
                    .Descendants(nsp + "entry");

                // Without any entries there is no level list to map percentages onto, so the call
                // falls through to the error below.
                if (entries.Count() > 0)
                {
                    // Document order is kept because OutputGain maps percentages by index into
                    // this list.
                    IList<string> levelList = new List<string>(entries.Select(
                        e => e.Attribute("value").Value));

                    if (xdoc.Root.Descendants(nsp + "parameter") != null &&
                        xdoc.Root.Descendants(nsp + "parameter").First() != null &&
                        xdoc.Root.Descendants(nsp + "parameter").First().Attribute("value") != null &&
                        xdoc.Root.Descendants(nsp + "parameter").First().Attribute("value").Value != null)
                    {
                        string gain = xdoc
                            .Root
                            .Descendants(nsp + "parameter")
                            .First()
                            .Attribute("value").Value;

                        return new OutputGain(gain, levelList);
                    }
                }

                // Reached when the XML has no level entries or no current value; the method then
                // returns null.
                this.ErrorOccurred(new AudioException
                {
                    CaughtException = new Exception("Error when checking volume"),
                    SpeakerFqid = speaker
                });
            }
            catch (DeviceDriverException e)
            {
                this.ErrorOccurred(new AudioException
                {
                    CaughtException = e,
                    SpeakerFqid = speaker
                });
            }
            catch (Exception ex)
            {
                if (TryHandleHotFixException(ex, speaker, out AudioException hotFixException))
                {
                    this.ErrorOccurred(hotFixException);
                    return null;
                }

                throw;
            }

            // Driver errors end here with null after being reported.
            return null;
        }

        private bool TryHandleHotFixException(Exception ex, FQID speakerFqid, out AudioException hotFixException)
        {
            string hotFixLink = "\n" +
                "\n" +
                "A hotfix from Milestone is available for this problem:" +
                "\n" +
                "http://download.milestonesys.com/MTSKB/KB000015009/";

            hotFixException = null;

            // Only a FaultException whose message contains guid in any letter case qualifies; the
            // caller then reports the wrapped notice instead of the raw fault.
            bool isGuidException = ex.Message.ToLowerInvariant().Contains("guid") && ex is FaultException;
            if (isGuidException)
            {
                // The replacement carries only the notice text; the original exception is not
                // attached to it.
                hotFixException = new AudioException
                {
                    CaughtException = new FaultException(hotFixLink),
                    SpeakerFqid = speakerFqid
                };
            }

            return isGuidException;
        }

        private async Task RemoveClipOnSpeakerAsync(FQID id, int clipNumber)
        {
            try
            {
                var deviceDriver = CameraAssistantDeviceDriverFactory.GetCompatibleDriverFromDevice(id);
                // Removal is a GET request that addresses the clip by this speaker's own clip
                // number.
                string response = await deviceDriver.SendGetCommandAsync(this.mediaclipCgiPath, "action=remove&clip=" + clipNumber);
                if (string.IsNullOrEmpty(response))
                {
                    this.ErrorOccurred(
                        new AudioException
                        {
                            CaughtException = new Exception(AudioErrors.NoConnection),
                            SpeakerFqid = id
                        });
                }
            }
            catch (DeviceDriverException e)
            {
                Tracker.Instance.TrackEvent("Failed Remove Audio Clip");
                this.ErrorOccurred(new AudioException
                {
                    CaughtException = e,
                    SpeakerFqid = id
                });
            }
            catch (Exception ex)
            {
                if (TryHandleHotFixException(ex, id, out AudioException hotFixException))
                {
                    this.ErrorOccurred(hotFixException);
                }
                else
                {
                    throw;
                }
            }
        }
    }
}
