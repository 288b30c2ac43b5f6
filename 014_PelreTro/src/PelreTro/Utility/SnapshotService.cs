/*
 * Stores and loads camera images on disk: full snapshots as PNG, and per-view and overview
 * thumbnails as JPEG under the thumbnail folder. The most recently saved or loaded image is kept
 * in the bitmap field, and GetBitmap returns a copy of it. A static mutex shared by all instances
 * serializes thumbnail file access. thumbnailFolder and cameraFolder are joined with no separator
 * between them. On construction, files older than a month are removed from each subfolder.
 * CreateBitmap rebuilds a Bitmap from header-less BMP bytes.
 */
using Telvonex.LoggerRegistryConfig;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using VideoOS.Platform.Live;

namespace PelreTro.Utility
{
    [Localizable(false)]
    public class SnapshotService : ISnapshotService
    {
        private readonly string thumbnailFolder;
        /// <summary>
        /// Replaced by each save or load, and read by GetBitmap.
        /// </summary>
        private Bitmap bitmap;
        private readonly string thumbnailName = "_thumbnail.jpeg";
        private readonly string overviewThumbnailName = "overview_thumbnail.jpeg";

        public SnapshotService(string path)
        {
            thumbnailFolder = path;
            Directory.CreateDirectory(thumbnailFolder);
            // Runs before any thumbnail is written by this instance, under the same mutex.
            DeleteOldFiles();
        }

        public bool SaveSnapshot(Bitmap bm, string path, string fileName)
        {
            Directory.CreateDirectory(path);
            // The field keeps its own copy because the caller's bitmap is disposed two lines
            // below, so ownership of bm passes to this method.
            bitmap = new Bitmap(bm);
            // Always encoded as PNG, whatever extension fileName carries; I/O errors propagate to
            // the caller.
            bitmap.Save(path + @"\" + fileName, ImageFormat.Png);
            bm.Dispose();
            return true;
        }

        public bool SaveThumbnail(Bitmap bm, string cameraFolder, string viewId, String homePosition)
        {
            try
            {
                thumbnailMutex.WaitOne();

                bitmap = new Bitmap(bm);
                Directory.CreateDirectory(thumbnailFolder + cameraFolder);
                // The home position follows the view id, so view "3" with home position "H1" gives
                // "<folder><camera>\3H1_thumbnail.jpeg".
                var file = thumbnailFolder + cameraFolder + @"\" + viewId + homePosition + thumbnailName;
                // The caller's bitmap is saved and then disposed, while the field holds the copy
                // made above.
                bm.Save(file, ImageFormat.Jpeg);
                bm.Dispose();
            }
            finally
            {
                thumbnailMutex.ReleaseMutex();
            }
            return true;
        }

        public void DarkenImage(Bitmap bm)
        {
            try
            {
                using (var imageAttributes = new ImageAttributes())
                {
                    // In a GDI+ ColorMatrix the fourth row scales alpha into each colour, so every
                    // channel drops by 0.2 times alpha. An opaque 200 becomes about 149.
                    var colorMatrix = new ColorMatrix(new[]
                                                      {
                                                          new[] { 1.0F, 0.0F, 0.0F, 0.0F, 0.0F },
                                                          new[] { 0.0F, 1.0F, 0.0F, 0.0F, 0.0F },
                                                          new[] { 0.0F, 0.0F, 1.0F, 0.0F, 0.0F },
                                                          new[] { -0.2F, -0.2F, -0.2F, 1.0F, 0.0F },
                                                          new[] { 0.0F, 0.0F, 0.0F, 0.0F, 1.0F },
                                                       });

                    imageAttributes.SetColorMatrix(colorMatrix); var rectangle = new Rectangle(0, 0, bm.Width, bm.Height);
                    using (var graphics = Graphics.FromImage(bm))
                    {
                        // Draws the image onto itself, so the darkening happens in place on the
                        // caller's bitmap.
                        graphics.DrawImage(bm, rectangle, 0, 0, bm.Width, bm.Height, GraphicsUnit.Pixel, imageAttributes);
                    }
                }
            }
            catch (Exception e)
            {
                // The null-conditional reads give 0 when bm was null, so the report still carries
                // both keys.
                Dictionary<string, double> metrics = new Dictionary<string, double>()
                {
                    { "Width",  bm?.Width ?? 0 },
                    { "Height", bm?.Height ?? 0 }
                };
                Tracker.Instance.TrackException(e, "Darken Image failed", null, metrics);
            }
        }

        public bool SaveOverviewThumbnail(LiveSourceBitmapContent bitmapContent, string cameraFolder)
        {
            try
            {
                thumbnailMutex.WaitOne();

                Directory.CreateDirectory(thumbnailFolder + cameraFolder);
                var file = thumbnailFolder + cameraFolder + @"\" + overviewThumbnailName;

                var pixelFormat = PixelFormat.Format32bppRgb;
                switch (bitmapContent.Format)
                {
                    // BGR maps to 24 bits per pixel, and BGRA maps to 32-bit RGB with its alpha
                    // byte ignored.
                    case VideoOS.Platform.BitmapFormat.BGR:
                        pixelFormat = PixelFormat.Format24bppRgb;
                        break;
                    case VideoOS.Platform.BitmapFormat.BGRA:
                        pixelFormat = PixelFormat.Format32bppRgb;
                        break;
                    default:
                        // An unsupported format is reported but still read as 32-bit RGB.
                        Tracker.Instance.TrackError("Unsupported Bitmap Format", null, "Format: {0}", bitmapContent.Format.ToString());
                        break;
                }

                // This Bitmap constructor wraps the plane-0 buffer without copying it, so the live
                // buffer must stay valid until the save inside this using block finishes.
                using (var bitmap = new Bitmap(
                bitmapContent.GetPlaneWidth(0),
                bitmapContent.GetPlaneHeight(0),
                bitmapContent.GetPlaneStride(0),
                pixelFormat,
                bitmapContent.GetPlanePointer(0)))
                {
                    bitmap.Save(file, ImageFormat.Jpeg);
                }
            }
            finally
            {
                thumbnailMutex.ReleaseMutex();
            }
            return true;
        }

        public Bitmap GetBitmap()
        {
            // Returns a copy so the caller can dispose it freely; it is null until something has
            // been saved or loaded.
            return bitmap == null ? null : new Bitmap(bitmap);
        }

        public Bitmap GetThumbnail(string cameraFolder, string viewId, bool isOverview, string homePosition)
        {
            try
            {
                var file = thumbnailFolder;
                if (isOverview)
                {
                    // The overview path puts homePosition before the file name, with no view id.
                    file += cameraFolder + @"\" + homePosition + overviewThumbnailName;
                }
                else
                {
                    file += cameraFolder + @"\" + viewId + homePosition + thumbnailName;
                }

                try
                {
                    thumbnailMutex.WaitOne();

                    if (!File.Exists(file))
                    {
                        // A missing file returns null and leaves the field untouched; the finally
                        // block still releases the mutex.
                        return null;
                    }
                    // Reading the bytes into memory first means GDI+ does not keep the file locked
                    // after loading.
                    var imagedata = File.ReadAllBytes(file);
                    using (var ms = new MemoryStream(imagedata))
                    using (var loaded = new Bitmap(ms))
                    {
                        bitmap = new Bitmap(loaded);
                    }
                }
                finally
                {
                    thumbnailMutex.ReleaseMutex();
                }

                // A further copy is returned so the cached field and the caller's image are
                // independent.
                return new Bitmap(bitmap);
            }
            catch (ArgumentException e)
            {
                // Invalid image data makes the Bitmap constructor throw ArgumentException, which
                // is turned into a null result.
                Tracker.Instance.TrackError("Thumbnail error", e, "Could not get thumbnail");
                return null;
            }
        }

        /// <summary>
        /// Unnamed, so it serializes only within this process. A Mutex must be released on the
        /// thread that acquired it, which is why every acquire here is paired with a finally block
        /// in the same method.
        /// </summary>
        private static readonly Mutex thumbnailMutex = new Mutex();
        /// <summary>
        /// Expects the bytes of a BMP with its 14-byte file header removed; the header is rebuilt
        /// in memory before decoding.
        /// </summary>
        public Bitmap CreateBitmap(byte[] data)
        {
            using (var mem = new MemoryStream())
            using (var writer = new BinaryWriter(mem))
            {
                const int bmpFileHeaderSize = 14;

                // write header
                writer.Write('B');
                // With the default UTF-8 encoding of BinaryWriter each of these chars takes one
                // byte, giving the "BM" signature.
                writer.Write('M');
                // The total file size: 1000 bytes of data gives 1014.
                writer.Write(bmpFileHeaderSize + data.Length);
                writer.Write((short)0);
                writer.Write((short)0);
                // The first int of the data, the info-header size, sets the pixel offset; a value
                // of 40 gives an offset of 54.
                int pixelsOffset = BitConverter.ToInt32(data, 0);
                writer.Write(bmpFileHeaderSize + pixelsOffset);
                writer.Write(data);

                // The decoded image is copied so the returned Bitmap does not depend on the stream,
                // which is disposed on return.
                writer.Flush();
                mem.Position = 0;
                using (var image = Image.FromStream(mem))
                {
                    // The decoded image is copied before the stream is disposed.
                    return new Bitmap(image);
                }
            }
        }

        private void DeleteOldFiles()
        {
            try
            {
                thumbnailMutex.WaitOne();

                // Only files in the immediate subfolders are examined, not files directly in the
                // thumbnail folder.
                var folders = Directory.GetDirectories(thumbnailFolder);

                foreach (var folder in folders)
                {
                    try
                    {
                        // A failed delete stops the rest of that folder, but the next folder is
                        // still processed.
                        Directory
                            .GetFiles(folder)
                            .Select(f => new FileInfo(f))
                            .Where(f => f.LastWriteTime < DateTime.Now.AddMonths(-1))
                            .ToList()
                            .ForEach(f => { f.Delete(); });
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Could not delete old file in " + thumbnailFolder, ex);
                    }
                }
            }
            finally
            {
                thumbnailMutex.ReleaseMutex();
            }
        }
    }
}
