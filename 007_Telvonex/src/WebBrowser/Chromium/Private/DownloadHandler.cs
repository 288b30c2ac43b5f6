/*
 * Lets CEF download every file it offers. Subscribers receive each `DownloadItem` before it starts
 * and on every progress update. The download then proceeds through a save dialog prefilled with
 * the suggested file name. Exceptions from subscribers or callbacks go to the tracker and are not
 * passed back to CEF.
 */
using System;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using CefSharp;

namespace Telvonex.WebBrowser.Chromium.Private
{
	internal class DownloadHandler : IDownloadHandler
	{
		#region fields

		private readonly ITracker tracker;
		#endregion

		#region events

		public event EventHandler<DownloadItem> OnBeforeDownloadFired;

		public event EventHandler<DownloadItem> OnDownloadUpdatedFired;

		#endregion

		public DownloadHandler(ITracker tracker)
		{
			this.tracker = tracker;
		}

		#region methods

		public bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod) => true;

		public bool OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
		{
			try
			{
				OnBeforeDownloadFired?.Invoke(this, downloadItem);
				// The callback is used only if CEF has not already disposed it, and it is disposed
				// right after `Continue`.
				if (!callback.IsDisposed)
					using (callback)
						callback.Continue(downloadItem.SuggestedFileName, showDialog: true);
			}
			catch (Exception e)
			{
				tracker.TrackException(e);
			}

			return true;
		}

		public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
		{
			try
			{
				OnDownloadUpdatedFired?.Invoke(this, downloadItem);
				// Logs once the item is complete or cancelled.
				if (downloadItem.IsComplete || downloadItem.IsCancelled)
					Log.Debug("OnDownloadUpdated - Complete");
			}
			catch (Exception e)
			{
				tracker.TrackException(e);
			}
		}

		#endregion
	}
}
