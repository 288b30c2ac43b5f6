// Stand-in for the VMS SDK (VideoOS.*): one decoded recorded frame: its pixels (BGR, rows top down) and the times of the frame and of the
// frames before and after it. See the README.
using System;
using System.Runtime.InteropServices;

namespace VideoOS.Platform.Data
{
    public class BitmapData : IDisposable
    {
        private IntPtr pixels;

        public BitmapData(int width, int height, int stride, byte[] data)
        {
            Width = width;
            Height = height;
            Stride = stride;
            pixels = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, pixels, data.Length);
        }

        public int Width { get; }
        public int Height { get; }
        public int Stride { get; }
        public BitmapFormat Format => BitmapFormat.BGR24;

        public DateTime DateTime { get; set; }
        public DateTime PreviousDateTime { get; set; }
        public DateTime NextDateTime { get; set; }
        public bool IsPreviousAvailable { get; set; }
        public bool IsNextAvailable { get; set; }

        public int GetPlaneWidth(int plane) => Width;
        public int GetPlaneHeight(int plane) => Height;
        public int GetPlaneStride(int plane) => Stride;

        public IntPtr GetPlanePointer(int plane)
        {
            if (pixels == IntPtr.Zero)
            {
                throw new ObjectDisposedException(nameof(BitmapData));
            }
            return pixels;
        }

        public void Dispose()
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
