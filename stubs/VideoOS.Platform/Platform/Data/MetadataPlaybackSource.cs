// Stand-in for the VMS SDK (VideoOS.*): reads the recorded metadata of a metadata device, packet by packet
// in time order. The recording is a data file beside the site file: metadata/<device id>.xml, a
// <MetadataRecording> of <Packet Time="UTC time"> elements, each holding the packet's XML (a metadata
// stream). A metadata device without a file has no recording. See the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace VideoOS.Platform.Data
{
    public class MetadataPlaybackSource : IDisposable
    {
        private readonly Item item;
        private List<MetadataPlaybackData> packets;
        private int position = -1;

        public MetadataPlaybackSource(Item item)
        {
            this.item = item;
        }

        /// <summary>The recording files are looked up in this folder: "metadata" beside the site file.</summary>
        public static string RecordingFolder =>
            Path.Combine(Path.GetDirectoryName(SiteFile.Current.FilePath) ?? ".", "metadata");

        /// <summary>
        /// Opens the recording. Throws when the item is not a metadata device of the site or its file
        /// can't be read.
        /// </summary>
        public void Init()
        {
            if (item?.FQID == null || item.FQID.Kind != Kind.Metadata || Configuration.Instance.GetItem(item.FQID) == null)
            {
                throw new PathNotFoundMIPException($"Metadata device not found: {item?.Name}");
            }

            string file = Path.Combine(RecordingFolder, item.FQID.ObjectId.ToString().ToLowerInvariant() + ".xml");
            packets = new List<MetadataPlaybackData>();
            if (File.Exists(file))
            {
                XDocument document = XDocument.Load(file, LoadOptions.PreserveWhitespace);
                foreach (XElement packet in document.Root.Elements("Packet"))
                {
                    DateTime time = DateTime.Parse((string)packet.Attribute("Time"), CultureInfo.InvariantCulture,
                        DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                    string xml = string.Concat(packet.Nodes().OfType<XElement>().Select(e => e.ToString(SaveOptions.DisableFormatting)));
                    packets.Add(new MetadataPlaybackData(time, xml));
                }
                packets.Sort((a, b) => a.DateTime.CompareTo(b.DateTime));
            }
            position = -1;
        }

        /// <summary>The first packet at or after the time, or null.</summary>
        public MetadataPlaybackData GetAtOrAfter(DateTime utcTime)
        {
            EnsureInit();
            position = packets.FindIndex(p => p.DateTime >= utcTime.ToUniversalTime());
            return Current();
        }

        /// <summary>The last packet at or before the time, or null.</summary>
        public MetadataPlaybackData GetAtOrBefore(DateTime utcTime)
        {
            EnsureInit();
            position = packets.FindLastIndex(p => p.DateTime <= utcTime.ToUniversalTime());
            return Current();
        }

        /// <summary>The packet after the one returned last, or null.</summary>
        public MetadataPlaybackData GetNext()
        {
            EnsureInit();
            if (position < 0 || position >= packets.Count)
            {
                return null;
            }
            position++;
            return Current();
        }

        /// <summary>The packet before the one returned last, or null.</summary>
        public MetadataPlaybackData GetPrevious()
        {
            EnsureInit();
            if (position <= 0)
            {
                position = -1;
                return null;
            }
            position--;
            return Current();
        }

        public void Close()
        {
            packets = null;
            position = -1;
        }

        public void Dispose()
        {
            Close();
        }

        private MetadataPlaybackData Current() => position >= 0 && position < packets.Count ? packets[position] : null;

        private void EnsureInit()
        {
            if (packets == null)
            {
                throw new InvalidOperationException("Init must be called first.");
            }
        }
    }
}
