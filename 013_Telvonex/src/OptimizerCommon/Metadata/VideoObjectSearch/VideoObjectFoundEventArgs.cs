/*
 * Event data carrying a found VideoObject and a cookie, plus the matching handler delegate.
 */
using System;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    internal class VideoObjectFoundEventArgs : EventArgs
    {
        public VideoObjectFoundEventArgs(VideoObject videoObject, object cookie)
        {
            VideoObject = videoObject;
            Cookie = cookie;
        }

        public VideoObject VideoObject { get; }

        /// <summary>
        /// Typed object and stored exactly as passed in.
        /// </summary>
        public object Cookie { get; }
    }

    internal delegate void VideoObjectFoundEventHandler(object sender, VideoObjectFoundEventArgs e);
}
