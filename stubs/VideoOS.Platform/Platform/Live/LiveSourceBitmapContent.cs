// Stand-in for the VMS SDK (VideoOS.*): one decoded frame of a live feed: its pixels in unmanaged memory, one plane for BGR, freed by
// Dispose. See the README.
using System;
using System.Runtime.InteropServices;

namespace VideoOS.Platform.Live
{
    public class LiveSourceBitmapContent : LiveSourceContent
    {
        private IntPtr pixels;
        private readonly int width, height, stride;

        /// <summary>Copies the pixels (rows top down, stride bytes apart).</summary>
        public LiveSourceBitmapContent(BitmapFormat format, int width, int height, int stride, byte[] data)
        {
            Format = format;
            this.width = width;
            this.height = height;
            this.stride = stride;
            pixels = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, pixels, data.Length);
        }

        public BitmapFormat Format { get; }

        public int GetPlaneWidth(int plane) => width;
        public int GetPlaneHeight(int plane) => height;
        public int GetPlaneStride(int plane) => stride;

        public IntPtr GetPlanePointer(int plane)
        {
            if (pixels == IntPtr.Zero)
            {
                throw new ObjectDisposedException(nameof(LiveSourceBitmapContent));
            }
            return pixels;
        }

        public override void Dispose()
        {
            var old = pixels;
            pixels = IntPtr.Zero;
            if (old != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(old);
            }
        }
    }
}
