// Stand-in for the VMS SDK (VideoOS.*): the pixel formats of decoded frames (BGR and BGR24 are one, as are YV12 and YUV_YV12). See the README.
namespace VideoOS.Platform
{
    public enum BitmapFormat
    {
        BGR24 = 0,
        BGR = BGR24,
        BGRA = 1,
        YV12 = 2,
        YUV_YV12 = YV12
    }
}
