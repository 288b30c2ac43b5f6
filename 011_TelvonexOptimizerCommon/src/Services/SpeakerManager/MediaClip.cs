/*
 * Parses a device's plain-text clip list into MediaClip objects. The text is split into lines, the
 * first line is skipped, and the rest are read in groups of three. Each group is matched against a
 * Name pattern and a Location pattern. Clips compare and hash by Name alone, which the
 * de-duplication here and the dictionary and IndexOf lookups in CgiAudioTargetClient rely on.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;
using System.IO;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    public class MediaClip
    {
        /// <summary>
        /// Group 1 captures the digits after M, and group 2 captures the rest of that line.
        /// </summary>
        private static Regex numberNameRegex = new Regex(@"root.MediaClip.M([\d]+).Name=(.+)", RegexOptions.Compiled | RegexOptions.Multiline);
        private static Regex locationRegex = new Regex(@"root.MediaClip.M[\d]+.Location=(.+)", RegexOptions.Compiled | RegexOptions.Multiline);

        private MediaClip()
        {
            //Noop
        }

        public string Location { get; set; }

        public string Name { get; set; }

        public int Number { get; set; }

        public bool IsPartiallyUploaded { get; set; }

        public static List<MediaClip> CreateMediaClips(string input)
        {
            var mediaClips = new List<MediaClip>();

            // Split the result.
            var resultArray = input.Split('\n');

            // Note: start at index = 1 to skip the "OK" from the media camera, iterate three steps since most clips have Location that we don't currently use	            
            for (var i = 1; i < resultArray.Length - 2; i += 3)
            {
                var clipLines = new[] {resultArray[i], resultArray[i + 1], resultArray[i + 2]};
                var currentClipResult = string.Join("\n", clipLines);
              
                var newMediaClip = CreateNewMediaClip(currentClipResult, clipLines);
                
                // A later clip whose name was already seen is dropped, so the first one wins.
                if (!mediaClips.Any(m => newMediaClip.Name == m.Name))
                {
                    mediaClips.Add(newMediaClip);
                }
            }

            return mediaClips;
        }
        public override bool Equals(object obj)
        {
            var clip = obj as MediaClip;
            if (clip == null)
            { // Either null or type cast failed
                return false;
            }
            
            if (clip.Name == this.Name)
                return true;
            
            return false;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// When neither pattern matches, throws the text that CgiAudioTargetClient retries on. When
        /// only Location matches, it appends the second line's file name without extension and
        /// tries the Name pattern again. If that still fails, group 1 is empty and the number parse
        /// throws instead, and that error is not retried.
        /// </summary>
        private static MediaClip CreateNewMediaClip(string input, string[] clipLines)
        {
            var newMediaClip = new MediaClip();

            var numberNameMatch = numberNameRegex.Match(input);
            var locationMatch = locationRegex.Match(input);

            if (!numberNameMatch.Success && !locationMatch.Success)
            {
                throw new Exception("Failed to parse media clip information");
            }

            if (!numberNameMatch.Success && locationMatch.Success)
            {
                input += Path.GetFileNameWithoutExtension(clipLines[1]);
                numberNameMatch = numberNameRegex.Match(input);
            }
            
            if(!int.TryParse(numberNameMatch.Groups[1].Value, out var number))
            {
                throw new Exception("Failed to parse media clip number");
            }

            newMediaClip.Number = number;
            newMediaClip.Name = numberNameMatch.Groups[2].Value;
            // Empty when no Location line matched.
            newMediaClip.Location = locationMatch.Groups[1].Value;

            return newMediaClip;
        }
    }
}
