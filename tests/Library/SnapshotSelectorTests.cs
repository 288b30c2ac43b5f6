using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Telvonex.OptimizerCommon.UI.Controls.Snapshot;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using Xunit;

namespace Telvonex.Tests.Library
{
    /// <summary>
    /// The report wizard's snapshot choice: frames of the camera's recording around the searched
    /// time, at least the chosen step apart.
    /// </summary>
    [Collection(LibrarySite.Collection)]
    public class SnapshotSelectorTests
    {
        private static readonly DateTime Start = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);

        /// <summary>Records a frame every 100 ms for two seconds.</summary>
        private static void RecordCamera()
        {
            LibrarySite.Load();
            var folder = Path.Combine(JPEGVideoSource.RecordingFolder, LibrarySite.CameraId.ToString().ToLowerInvariant());
            Directory.CreateDirectory(folder);
            using (var frame = new Bitmap(8, 8))
            {
                for (int i = 0; i < 20; i++)
                {
                    frame.Save(Path.Combine(folder, Start.AddMilliseconds(i * 100).ToString("yyyyMMdd'T'HHmmssfff") + ".jpg"), ImageFormat.Jpeg);
                }
            }
        }

        [Fact]
        public void FramesAroundTheTimeKeepTheStepAndTheSelectionFollowsIt()
        {
            RecordCamera();
            var camera = Configuration.Instance.GetItem(LibrarySite.CameraId, Kind.Camera);
            using (var selector = new SnapshotSelector { SnapshotCount = 5, SelectedIndices = new[] { 2 }.ToList() })
            {
                // 1.05 s lies between the frames at 1.0 s and 1.1 s; the one before is the middle.
                selector.Init(camera.FQID, Start.AddMilliseconds(1050), 250);
                Assert.Equal(Start.AddMilliseconds(1000), selector.SelectedSnapshots.Single().Timestamp);

                selector.SelectedIndices = Enumerable.Range(0, 5).ToList();
                var times = selector.SelectedSnapshots.Select(s => (s.Timestamp - Start).TotalMilliseconds).ToArray();
                Assert.Equal(new double[] { 400, 700, 1000, 1300, 1600 }, times);

                // A smaller step reloads the frames closer together.
                selector.MinStepSizeMs = 0;
                times = selector.SelectedSnapshots.Select(s => (s.Timestamp - Start).TotalMilliseconds).ToArray();
                Assert.Equal(new double[] { 800, 900, 1000, 1100, 1200 }, times);
            }
        }
    }
}
