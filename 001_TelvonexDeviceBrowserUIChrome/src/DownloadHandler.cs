/*
 * Accepts every download the browser starts. It first raises OnBeforeDownloadFired, then continues
 * with the engine's suggested file name and a save dialog, so the user picks the location.
 * Progress, completion and cancellation are passed on through OnDownloadUpdatedFired. Exceptions
 * from subscribers or the engine callbacks are tracked, not rethrown.
 */
using System;
using CefSharp;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.DeviceBrowser.UI.Chrome
{
    internal class DownloadHandler : IDownloadHandler
    {
        public event EventHandler<DownloadItem> OnBeforeDownloadFired;
        public event EventHandler<DownloadItem> OnDownloadUpdatedFired;
        private RequestHandler requestHandler;

        public DownloadHandler(RequestHandler requestHandler)
        {
            this.requestHandler = requestHandler;
        }

        public void OnBeforeDownload(IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            try
            {
                if (OnBeforeDownloadFired != null)
                {
                    OnBeforeDownloadFired(this, downloadItem);
                }

                // The callback can be disposed before this runs; the using block disposes it after
                // Continue, so it is released exactly once.
                if (!callback.IsDisposed)
                {
                    using (callback)
                    {
                        callback.Continue(downloadItem.SuggestedFileName, showDialog: true);
                    }
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }

        public void OnDownloadUpdated(IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            try
            {
                if (OnDownloadUpdatedFired != null)
                {
                    OnDownloadUpdatedFired(this, downloadItem);
                }
                
                // Logged for cancelled downloads too, with the same text as for completed ones.
                if (downloadItem.IsComplete || downloadItem.IsCancelled)
                {
                    Log.Debug("OnDownloadUpdated - Complete");
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }
    }
}
