// Stand-in for the VMS SDK (VideoOS.*): a camera's live feed as decoded frames. The stand-in has no video stream: while LiveModeStart is set it
// makes ten frames a second of the asked size (default 640x360), showing the camera's name and the time, and
// reports the feed's state (live, and recording while a manual recording of the camera runs). Frames are BGR
// whatever format is asked. See the README.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using VideoOS.Platform.SDK.Proxy.RecorderServices;

namespace VideoOS.Platform.Live
{
    public class BitmapLiveSource
    {
        private readonly Item item;
        private readonly object sync = new object();
        private Timer timer;
        private bool initialized;
        private bool liveModeStart;
        private StatusFlags status = StatusFlags.None;

        public BitmapLiveSource(Item item, BitmapFormat format)
        {
            this.item = item;
        }

        public event EventHandler LiveContentEvent;
        public event EventHandler LiveStatusEvent;

        public int Width { get; set; }
        public int Height { get; set; }
        public bool SingleFrameQueue { get; set; }
        public bool KeepAspectRatio { get; private set; }

        /// <summary>Takes Width and Height for the next frames.</summary>
        public void SetWidthHeight()
        {
        }

        public void SetKeepAspectRatio(bool keepAspectRatio, bool fillBlack)
        {
            KeepAspectRatio = keepAspectRatio;
        }

        /// <summary>Opens the feed. Throws when the item is not a camera of the site.</summary>
        public void Init()
        {
            if (item?.FQID == null || item.FQID.Kind != Kind.Camera || Configuration.Instance.GetItem(item.FQID) == null)
            {
                throw new PathNotFoundMIPException("Camera not found: " + item?.Name);
            }
            initialized = true;
        }

        /// <summary>True starts the frames, false stops them.</summary>
        public bool LiveModeStart
        {
            get { return liveModeStart; }
            set
            {
                lock (sync)
                {
                    if (!initialized || liveModeStart == value)
                    {
                        liveModeStart = value && initialized;
                        return;
                    }
                    liveModeStart = value;
                    timer?.Dispose();
                    timer = value ? new Timer(Tick, null, 0, 100) : null;
                }
            }
        }

        public void Close()
        {
            lock (sync)
            {
                liveModeStart = false;
                initialized = false;
                timer?.Dispose();
                timer = null;
            }
        }

        private void Tick(object state)
        {
            LiveSourceBitmapContent content;
            StatusFlags now = StatusFlags.LiveFeed | (RecorderCommandService.IsManuallyRecording(item.FQID.ObjectId) ? StatusFlags.Recording : StatusFlags.None);
            StatusFlags changed;
            lock (sync)
            {
                if (!liveModeStart)
                {
                    return;
                }
                changed = now ^ status;
                status = now;
                content = Frame(Width > 0 ? Width : 640, Height > 0 ? Height : 360);
            }
            if (changed != StatusFlags.None)
            {
                LiveStatusEvent?.Invoke(this, new LiveStatusEventArgs(now, changed));
            }
            LiveContentEvent?.Invoke(this, new LiveContentEventArgs(content, null));
        }

        private LiveSourceBitmapContent Frame(int width, int height)
        {
            var time = DateTime.UtcNow;
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(8, height / 20f)))
                {
                    graphics.Clear(Color.FromArgb(40, 60, 80));
                    graphics.FillEllipse(Brushes.DimGray, width / 2 - height / 2, 0, height, height);
                    graphics.DrawString(item.Name + "\n" + time.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.f"), font, Brushes.White, 10, 10);
                }
                var bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                var data = new byte[bits.Stride * height];
                Marshal.Copy(bits.Scan0, data, 0, data.Length);
                int stride = bits.Stride;
                bitmap.UnlockBits(bits);
                return new LiveSourceBitmapContent(BitmapFormat.BGR24, width, height, stride, data) { BeginTime = time, EndTime = time };
            }
        }
    }
}
