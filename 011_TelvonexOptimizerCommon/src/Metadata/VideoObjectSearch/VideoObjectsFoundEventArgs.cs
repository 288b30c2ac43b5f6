using System;
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// Objects found by a search; the cookie is the search's session id.
    /// </summary>
    public class VideoObjectsFoundEventArgs : EventArgs
    {
        public VideoObjectsFoundEventArgs(List<VideoObject> videoObjects, object cookie)
        {
            VideoObjects = videoObjects;
            Cookie = cookie;
        }

        public List<VideoObject> VideoObjects { get; }

        public object Cookie { get; }
    }
}
