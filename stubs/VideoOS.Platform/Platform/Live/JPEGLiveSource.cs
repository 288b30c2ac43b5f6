// Stand-in for the VMS SDK (VideoOS.*): a camera's live feed as JPEG frames. It takes the frames of the
// stand-in's BitmapLiveSource (camera name and time) and hands each on JPEG-encoded in Content. See the README.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace VideoOS.Platform.Live
{
    public class JPEGLiveSource
    {
        private readonly BitmapLiveSource frames;

        public JPEGLiveSource(Item item)
        {
            frames = new BitmapLiveSource(item, BitmapFormat.BGR24);
            frames.LiveContentEvent += Frames_LiveContentEvent;
        }

        public event EventHandler LiveContentEvent;

        /// <summary>True starts the frames, false stops them (takes effect after Init).</summary>
        public bool LiveModeStart
        {
            get => frames.LiveModeStart;
            set
            {
                liveModeStart = value;
                frames.LiveModeStart = value;
            }
        }

        private bool liveModeStart;

        /// <summary>Opens the feed. Throws when the item is not a camera of the site.</summary>
        public void Init()
        {
            frames.Init();
            frames.LiveModeStart = liveModeStart;
        }

        public void Close()
        {
            frames.Close();
        }

        private void Frames_LiveContentEvent(object sender, EventArgs e)
        {
            var bitmapContent = (LiveSourceBitmapContent)((LiveContentEventArgs)e).LiveContent;
            using (bitmapContent)
            using (var bitmap = new Bitmap(bitmapContent.GetPlaneWidth(0), bitmapContent.GetPlaneHeight(0), bitmapContent.GetPlaneStride(0), PixelFormat.Format24bppRgb, bitmapContent.GetPlanePointer(0)))
            using (var jpeg = new MemoryStream())
            {
                bitmap.Save(jpeg, ImageFormat.Jpeg);
                var content = new LiveSourceContent { Content = jpeg.ToArray(), BeginTime = bitmapContent.BeginTime, EndTime = bitmapContent.EndTime };
                LiveContentEvent?.Invoke(this, new LiveContentEventArgs(content, null));
            }
        }
    }
}
