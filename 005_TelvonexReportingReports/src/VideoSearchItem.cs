/*
 * Holds one search hit for a report: its title, time, camera item, named text fields and snapshot
 * images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using VideoOS.Platform;

namespace Telvonex.Reporting.Reports
{
    public class VideoSearchItem
    {
        public VideoSearchItem(string title, DateTime timestamp, Item camera,
                               Dictionary<string, string> fields)
        {
            Title = title;
            Timestamp = timestamp;
            Camera = camera;
            Fields = fields;
            // Snapshots starts empty and callers fill it through the list; Fields keeps the
            // dictionary as passed, not a copy.
            Snapshots = new List<Image>();
        }

        public string Title { get; }

        public DateTime Timestamp { get; }

        public Item Camera { get; }

        public Dictionary<string, string> Fields { get; }

        public List<Image> Snapshots { get; }
    }
}
