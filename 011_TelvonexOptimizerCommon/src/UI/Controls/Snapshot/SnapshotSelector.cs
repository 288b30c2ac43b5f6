using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;
using VideoOS.Platform;
using VideoOS.Platform.Data;

namespace Telvonex.OptimizerCommon.UI.Controls.Snapshot
{
    /// <summary>
    /// Shows SnapshotCount recorded frames of a camera around a time, as thumbnails the user picks
    /// from. The frame at (or else just before) the time is in the middle, (SnapshotCount - 1) / 2
    /// earlier frames before it and the rest after it; neighbouring frames are at least
    /// MinStepSizeMs apart (0 takes every frame). Positions count as if all those earlier frames
    /// were there, so the middle one is at (SnapshotCount - 1) / 2 however many exist. Clicking a
    /// thumbnail selects or deselects it; with IsSingleSelection a click selects only that one.
    /// </summary>
    public class SnapshotSelector : UserControl
    {
        /// <summary>
        /// A recorded frame; Timestamp is its recording time (UTC).
        /// </summary>
        public class Snapshot
        {
            public Snapshot(DateTime timestamp, Image image)
            {
                Timestamp = timestamp;
                Image = image;
            }

            public DateTime Timestamp { get; }

            public Image Image { get; }
        }

        private readonly FlowLayoutPanel thumbnailPanel;
        private readonly List<Snapshot> snapshots = new List<Snapshot>();
        private readonly List<int> selectedIndices = new List<int>();
        private List<int> defaultIndices = new List<int>();
        private double minStepSizeMs;
        // Position of the first frame shown: the earlier frames missing before the middle one.
        private int offset;

        public SnapshotSelector()
        {
            thumbnailPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            Controls.Add(thumbnailPanel);
        }

        [Browsable(false)]
        public Item Camera { get; set; }

        public DateTime Timestamp { get; set; }

        public int SnapshotCount { get; set; } = 9;

        public bool IsSingleSelection { get; set; }

        /// <summary>
        /// Setting it reloads the frames of the camera shown.
        /// </summary>
        public double MinStepSizeMs
        {
            get => minStepSizeMs;
            set
            {
                minStepSizeMs = Math.Max(0, value);
                if (Camera != null)
                {
                    LoadSnapshots();
                }
            }
        }

        /// <summary>
        /// The positions of the selected thumbnails; set before Init, it is the selection Init
        /// starts with.
        /// </summary>
        public List<int> SelectedIndices
        {
            get => new List<int>(selectedIndices);
            set
            {
                selectedIndices.Clear();
                selectedIndices.AddRange((value ?? new List<int>()).Distinct().OrderBy(i => i));
                defaultIndices = SelectedIndices;
                UpdateSelectionView();
            }
        }

        /// <summary>
        /// The selected frames in time order.
        /// </summary>
        [Browsable(false)]
        public List<Snapshot> SelectedSnapshots => selectedIndices.Select(i => i - offset).Where(i => i >= 0 && i < snapshots.Count).Select(i => snapshots[i]).ToList();

        public void Init(FQID cameraFqid, DateTime timestamp, double stepSizeMs)
        {
            Camera = Configuration.Instance.GetItem(cameraFqid);
            Timestamp = timestamp;
            MinStepSizeMs = stepSizeMs;
            SelectedIndices = defaultIndices;
        }

        private void LoadSnapshots()
        {
            var selection = SelectedIndices;
            // The selected images may have been handed out as SelectedSnapshots.
            snapshots.Where((s, i) => !selection.Contains(i + offset)).ToList().ForEach(s => s.Image.Dispose());
            snapshots.Clear();

            using (var source = new JPEGVideoSource(Camera))
            {
                source.Init();
                var middle = source.GetAtOrBefore(Timestamp) ?? source.GetAtOrAfter(Timestamp);
                if (middle != null)
                {
                    var earlier = TakeFrames(source, middle, (SnapshotCount - 1) / 2, s => s.GetPrevious(), -1);
                    var later = TakeFrames(source, middle, SnapshotCount - 1 - earlier.Count, s => s.GetNext(), 1);
                    earlier.Reverse();
                    offset = (SnapshotCount - 1) / 2 - earlier.Count;
                    snapshots.AddRange(earlier.Concat(new[] { middle }).Concat(later).Select(ToSnapshot));
                }
            }

            selectedIndices.Clear();
            selectedIndices.AddRange(selection.Where(i => i - offset >= 0 && i - offset < snapshots.Count));
            ShowThumbnails();
        }

        /// <summary>
        /// Walks from the middle frame in one direction, keeping each frame at least MinStepSizeMs
        /// from the last one kept.
        /// </summary>
        private List<JPEGData> TakeFrames(JPEGVideoSource source, JPEGData middle, int count, Func<JPEGVideoSource, JPEGData> step, int direction)
        {
            var frames = new List<JPEGData>();
            source.GetAtOrBefore(middle.DateTime);
            var last = middle;
            while (frames.Count < count)
            {
                var frame = step(source);
                if (frame == null)
                {
                    break;
                }
                if ((frame.DateTime - last.DateTime).TotalMilliseconds * direction >= MinStepSizeMs)
                {
                    frames.Add(frame);
                    last = frame;
                }
            }
            return frames;
        }

        private static Snapshot ToSnapshot(JPEGData frame)
        {
            using (var stream = new MemoryStream(frame.Bytes))
            using (var image = Image.FromStream(stream))
            {
                return new Snapshot(frame.DateTime, new Bitmap(image));
            }
        }

        private void ShowThumbnails()
        {
            thumbnailPanel.SuspendLayout();
            foreach (Control control in thumbnailPanel.Controls.Cast<Control>().ToList())
            {
                control.Dispose();
            }
            for (int i = 0; i < snapshots.Count; i++)
            {
                var index = i + offset;
                var thumbnail = new PictureBox
                {
                    Image = snapshots[i].Image,
                    SizeMode = PictureBoxSizeMode.Zoom,
                    Size = new Size(160, 90),
                    Padding = new Padding(3),
                    Margin = new Padding(3)
                };
                thumbnail.Click += (s, e) => Thumbnail_Click(index);
                thumbnailPanel.Controls.Add(thumbnail);
            }
            thumbnailPanel.ResumeLayout();
            UpdateSelectionView();
        }

        private void Thumbnail_Click(int index)
        {
            try
            {
                ToggleSelection(index);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void ToggleSelection(int index)
        {
            if (selectedIndices.Contains(index))
            {
                selectedIndices.Remove(index);
            }
            else
            {
                if (IsSingleSelection)
                {
                    selectedIndices.Clear();
                }
                selectedIndices.Add(index);
                selectedIndices.Sort();
            }
            UpdateSelectionView();
        }

        private void UpdateSelectionView()
        {
            for (int i = 0; i < thumbnailPanel.Controls.Count; i++)
            {
                thumbnailPanel.Controls[i].BackColor = selectedIndices.Contains(i + offset) ? DraraDex.Blue4 : Color.Transparent;
            }
        }
    }
}
