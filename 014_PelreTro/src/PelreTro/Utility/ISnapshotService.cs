/*
 * Declares how view items save snapshots and per-camera thumbnails, read thumbnails back, darken
 * images and build bitmaps from raw bytes.
 */
using System.Drawing;
using VideoOS.Platform.Live;

namespace PelreTro.Utility
{
    /// <summary>
    /// Snapshots and the thumbnails shown while a view item starts.
    /// </summary>
    public interface ISnapshotService
    {
        bool SaveSnapshot(Bitmap bm, string path, string fileName);
        /// <summary>
        /// Thumbnails are keyed by camera folder, view id and home position; GetThumbnail takes the
        /// same keys plus an overview flag.
        /// </summary>
        bool SaveThumbnail(Bitmap bm, string cameraFolder, string viewId, string homePosition);
        bool SaveOverviewThumbnail(LiveSourceBitmapContent bitmapContent, string cameraFolder);
        void DarkenImage(Bitmap bm);
        Bitmap GetBitmap();
        Bitmap GetThumbnail(string cameraFolder, string viewId, bool isOverview, string homePosition);
        Bitmap CreateBitmap(byte[] data);
    }
}
