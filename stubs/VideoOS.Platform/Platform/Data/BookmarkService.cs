// Stand-in for the VMS SDK (VideoOS.*): creates bookmarks on a device's recording. The stand-in keeps them for the run; the device must be a
// camera of the site and the user logged on (else, as the VMS does, InvalidOperationException). See the README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.Data
{
    public class BookmarkService
    {
        private readonly List<Bookmark> bookmarks = new List<Bookmark>();

        public static BookmarkService Instance { get; } = new BookmarkService();

        /// <summary>The bookmarks made in this run, as the VMS would show them on the recordings.</summary>
        internal List<Bookmark> Created
        {
            get
            {
                lock (bookmarks)
                {
                    return bookmarks.ToList();
                }
            }
        }

        public Bookmark BookmarkCreate(FQID deviceFQID, DateTime timeBegin, DateTime timeTrigged, DateTime timeEnd, string reference, string header, string description)
        {
            if (!EnvironmentManager.Instance.ApplicationLoggedOn)
            {
                throw new InvalidOperationException("Not logged on.");
            }
            if (deviceFQID == null || Configuration.Instance.GetItem(deviceFQID) == null || !(timeBegin <= timeTrigged && timeTrigged <= timeEnd))
            {
                return null;
            }
            var bookmark = new Bookmark
            {
                BookmarkFQID = new FQID(deviceFQID.ServerId, deviceFQID.ObjectId, Guid.NewGuid(), FolderType.No, Kind.Camera),
                GetDeviceFQID = deviceFQID,
                TimeBegin = timeBegin,
                TimeTrigged = timeTrigged,
                TimeEnd = timeEnd,
                Reference = reference ?? "bookmark-" + (bookmarks.Count + 1),
                Header = header,
                Description = description
            };
            lock (bookmarks)
            {
                bookmarks.Add(bookmark);
            }
            return bookmark;
        }
    }
}
