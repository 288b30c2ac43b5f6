// Stand-in for the VMS SDK (VideoOS.*): reads the recorded frames of a camera, frame by frame in time
// order. The recording is a folder beside the site file: video/<camera id>/ holding one JPEG file per
// frame, named by its UTC time as yyyyMMddTHHmmssfff.jpg. A camera without a folder has no recording.
// See the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace VideoOS.Platform.Data
{
    public class JPEGVideoSource : IDisposable
    {
        private const string FileTimeFormat = "yyyyMMdd'T'HHmmssfff";

        private readonly Item item;
        private List<KeyValuePair<DateTime, string>> frames;
        private int position = -1;

        public JPEGVideoSource(Item item)
        {
            this.item = item;
        }

        /// <summary>The recordings are looked up in this folder: "video" beside the site file.</summary>
        public static string RecordingFolder =>
            Path.Combine(Path.GetDirectoryName(SiteFile.Current.FilePath) ?? ".", "video");

        /// <summary>Opens the recording. Throws when the item is not a camera of the site.</summary>
        public void Init()
        {
            if (item?.FQID == null || item.FQID.Kind != Kind.Camera || Configuration.Instance.GetItem(item.FQID) == null)
            {
                throw new PathNotFoundMIPException($"Camera not found: {item?.Name}");
            }

            string folder = Path.Combine(RecordingFolder, item.FQID.ObjectId.ToString().ToLowerInvariant());
            frames = new List<KeyValuePair<DateTime, string>>();
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.jpg"))
                {
                    if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(file), FileTimeFormat, CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime time))
                    {
                        frames.Add(new KeyValuePair<DateTime, string>(time, file));
                    }
                }
                frames.Sort((a, b) => a.Key.CompareTo(b.Key));
            }
            position = -1;
        }

        /// <summary>The last frame at or before the time, or null.</summary>
        public JPEGData GetAtOrBefore(DateTime time)
        {
            EnsureInit();
            position = frames.FindLastIndex(f => f.Key <= time.ToUniversalTime());
            return Current();
        }

        /// <summary>The first frame at or after the time, or null.</summary>
        public JPEGData GetAtOrAfter(DateTime time)
        {
            EnsureInit();
            position = frames.FindIndex(f => f.Key >= time.ToUniversalTime());
            return Current();
        }

        /// <summary>The frame after the one returned last, or null at the end.</summary>
        public JPEGData GetNext()
        {
            EnsureInit();
            if (position < 0 || position >= frames.Count)
            {
                return null;
            }
            position++;
            return Current();
        }

        /// <summary>The frame before the one returned last, or null at the start.</summary>
        public JPEGData GetPrevious()
        {
            EnsureInit();
            if (position < 0)
            {
                return null;
            }
            position--;
            return Current();
        }

        public void Close()
        {
            frames = null;
            position = -1;
        }

        public void Dispose()
        {
            Close();
        }

        private void EnsureInit()
        {
            if (frames == null)
            {
                throw new InvalidOperationException("Init must be called first.");
            }
        }

        private JPEGData Current()
        {
            if (position < 0 || position >= frames.Count)
            {
                return null;
            }
            return new JPEGData(frames[position].Key, File.ReadAllBytes(frames[position].Value));
        }
    }
}
