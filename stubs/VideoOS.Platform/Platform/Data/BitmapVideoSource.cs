// Stand-in for the VMS SDK (VideoOS.*): a camera's recording as decoded frames (BGR), moved through by time, frame or sequence. It reads the
// recording JPEGVideoSource reads (video/<camera id>/ beside the site file); a sequence is a run of frames
// without a gap of more than ten seconds. See the README.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace VideoOS.Platform.Data
{
    /// <summary>
    /// Reads every frame of the camera's recording into memory at Init, through JPEGVideoSource,
    /// and keeps the index of the frame returned last; each move decodes the chosen JPEG into a new
    /// BitmapData of 24-bit pixels at the frame's recorded size, and a move that finds no frame
    /// returns null and leaves the index as it was. The width, height and format given to Init are
    /// ignored here, whereas the SDK delivers bitmaps at the requested size.
    /// </summary>
    public class BitmapVideoSource
    {
        private static readonly TimeSpan SequenceGap = TimeSpan.FromSeconds(10);
        private readonly Item item;
        private readonly List<DateTime> times = new List<DateTime>();
        private readonly List<byte[]> frames = new List<byte[]>();
        private int position = -1;
        private bool initialized;

        public BitmapVideoSource(Item item)
        {
            this.item = item;
        }

        public bool KeepAspectRatio { get; private set; }

        /// <summary>Opens the recording. Throws when the item is not a camera of the site.</summary>
        public void Init(int width, int height, BitmapFormat format)
        {
            using (var recording = new JPEGVideoSource(item))
            {
                recording.Init();
                times.Clear();
                frames.Clear();
                for (var frame = recording.GetAtOrAfter(DateTime.MinValue.ToUniversalTime().AddDays(1)); frame != null; frame = recording.GetNext())
                {
                    times.Add(frame.DateTime);
                    frames.Add(frame.Bytes);
                }
            }
            position = -1;
            initialized = true;
        }

        public void SetKeepAspectRatio(bool keepAspectRatio, bool fillBlack)
        {
            KeepAspectRatio = keepAspectRatio;
        }

        public BitmapData GetBegin() => At(times.Count > 0 ? 0 : -1);

        public BitmapData GetEnd() => At(times.Count - 1);

        public object GetNext() => position < 0 ? null : At(position + 1);

        public BitmapData GetPrevious() => position < 0 ? null : At(position - 1);

        public BitmapData GetNextSequence()
        {
            int index = position + 1;
            while (index > 0 && index < times.Count && times[index] - times[index - 1] <= SequenceGap)
            {
                index++;
            }
            return At(index);
        }

        public BitmapData GetPreviousSequence()
        {
            int index = position;
            while (index > 0 && times[index] - times[index - 1] <= SequenceGap)
            {
                index--;
            }
            index--;
            while (index > 0 && times[index] - times[index - 1] <= SequenceGap)
            {
                index--;
            }
            return At(index);
        }

        /// <summary>The last frame at or before the time, or null.</summary>
        public object GetAtOrBefore(DateTime time) => At(times.FindLastIndex(t => t <= time.ToUniversalTime()));

        /// <summary>Moves to the time (direction "Forward" or "Reverse") without reading a frame.</summary>
        public void GoTo(DateTime time, string direction)
        {
            EnsureInit();
            var utc = time.ToUniversalTime();
            position = direction == "Reverse" ? times.FindLastIndex(t => t <= utc) : times.FindIndex(t => t >= utc);
        }

        public void Close()
        {
            times.Clear();
            frames.Clear();
            position = -1;
            initialized = false;
        }

        private void EnsureInit()
        {
            if (!initialized)
            {
                throw new InvalidOperationException("Init must be called first.");
            }
        }

        private BitmapData At(int index)
        {
            EnsureInit();
            if (index < 0 || index >= times.Count)
            {
                return null;
            }
            position = index;
            using (var stream = new MemoryStream(frames[index]))
            using (var image = new Bitmap(stream))
            using (var bgr = image.Clone(new Rectangle(0, 0, image.Width, image.Height), PixelFormat.Format24bppRgb))
            {
                var bits = bgr.LockBits(new Rectangle(0, 0, bgr.Width, bgr.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                var data = new byte[bits.Stride * bgr.Height];
                Marshal.Copy(bits.Scan0, data, 0, data.Length);
                bgr.UnlockBits(bits);
                return new BitmapData(bgr.Width, bgr.Height, bits.Stride, data)
                {
                    DateTime = times[index],
                    IsPreviousAvailable = index > 0,
                    IsNextAvailable = index < times.Count - 1,
                    PreviousDateTime = index > 0 ? times[index - 1] : times[index],
                    NextDateTime = index < times.Count - 1 ? times[index + 1] : times[index]
                };
            }
        }
    }
}
