/*
 * Bundles everything a search report needs: title, subtitle, notes, creation time, author, layout
 * settings and the search items, and is the input that ISearchReportService.CreateAsync takes.
 */
using System;
using System.Collections.Generic;

namespace Telvonex.Reporting.Reports
{
    public class VideoSearchReport
    {
        public VideoSearchReport(string title, string subtitle, string notes,
                                 DateTime creationTime, string createdBy,
                                 ReportSettings settings,
                                 List<VideoSearchItem> videoSearchItems)
        {
            Title = title;
            Subtitle = subtitle;
            Notes = notes;
            CreationTime = creationTime;
            CreatedBy = createdBy;
            Settings = settings;
            // The item list is stored as given, so later changes the caller makes to it show up in
            // this report object.
            VideoSearchItems = videoSearchItems;
        }

        public string Title { get; }

        public string Subtitle { get; }

        public string Notes { get; }

        public DateTime CreationTime { get; }

        public string CreatedBy { get; }

        public ReportSettings Settings { get; }

        public List<VideoSearchItem> VideoSearchItems { get; }
    }
}
