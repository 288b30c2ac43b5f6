/*
 * Lists the clips stored on one speaker by reading its MediaClip parameter group and plays one of
 * them by number. A caller first looks up a clip by name, then passes the resulting AudioClip,
 * whose Id is that speaker's clip number, to the play call.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Network;
using VideoOS.Platform;

using Log = Telvonex.LoggerRegistryConfig.Log;

namespace Telvonex.OptimizerCommon.Actions.AudioClip
{
    /// <summary>
    /// Reads the speaker's MediaClip parameters (root.MediaClip.M&lt;number&gt;.Name=&lt;name&gt;)
    /// and plays a clip by its number through the media clip CGI.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    internal class AudioClipApiService : IAudioClipApiService
    {
        private const string ParamCgiPath = "telvonex-cgi/param.cgi";
        private const string ListClipsQuery = "action=list&group=MediaClip";
        private const string MediaClipCgiPath = "telvonex-cgi/mediaclip.cgi";
        private const string PlayClipQuery = "action=play&clip={0}";

        /// <summary>
        /// Multiline makes ^ and $ work per line, and the lazy name group with \r? keeps a CRLF
        /// ending out of the name. Example: "root.MediaClip.M3.Name=Alarm" gives id 3 and name
        /// "Alarm".
        /// </summary>
        private static readonly Regex ClipNameRegex = new Regex(@"^root\.MediaClip\.M(\d+)\.Name=(.*?)\r?$", RegexOptions.Compiled | RegexOptions.Multiline);

        public async Task<AudioClip> GetAudioClipByNameAsync(IDeviceDriver driver, string clipName)
        {
            var response = await driver.SendGetCommandAsync(ParamCgiPath, ListClipsQuery);

            // A null response is read as empty and yields null. Otherwise the result is the first
            // clip whose name equals clipName exactly, case included.
            return ClipNameRegex.Matches(response ?? string.Empty).Cast<Match>()
                .Select(m => new AudioClip(int.Parse(m.Groups[1].Value), m.Groups[2].Value))
                .FirstOrDefault(c => c.Name == clipName);
        }

        public async Task<bool> ExecutePlayAudioClipAsync(IDeviceDriver driver, FQID speaker, AudioClip audioClip)
        {
            // The clip's number is placed into the play query, for example "action=play&clip=3".
            var response = await driver.SendGetCommandAsync(MediaClipCgiPath, string.Format(PlayClipQuery, audioClip.Id));

            // The CGI answers OK, or an error text.
            if (response == null || !response.TrimStart().StartsWith("OK"))
            {
                // A null response also lands here and is logged as an empty text.
                Log.Error($"Audio clip '{audioClip.Name}' could not be played on speaker {speaker.ObjectId}: {response}");
                return false;
            }

            return true;
        }
    }
}
