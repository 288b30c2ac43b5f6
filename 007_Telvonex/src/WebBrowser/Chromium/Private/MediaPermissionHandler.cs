using Telvonex.ApplicationTracking;
using CefSharp;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Telvonex.WebBrowser.Chromium.Private
{
	/// <summary>
	/// Grants media access to the single host given to SetMediaAccess; until that is called, every
	/// request is refused.
	/// </summary>
	internal class MediaPermissionHandler : IPermissionHandler
	{
		private readonly ITracker tracker;
		private string allowedHost;
		private MediaAccessPermissionType permittedMedia;

		public MediaPermissionHandler(ITracker tracker)
		{
			this.tracker = tracker;
		}

		/// <summary>
		/// Sets which media types are allowed for the current requested host.
		/// </summary>
		/// <param name="host">The host (or URL) that is allowed to access media.</param>
		/// <param name="permittedMedia">Bitwise flags indicating allowed media types.</param>
		public void SetMediaAccess(string host, MediaAccessPermissionType permittedMedia)
		{
			allowedHost = NormalizeToHost(host);
			this.permittedMedia = permittedMedia;
		}

		public bool OnRequestMediaAccessPermission(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string requestingOrigin, MediaAccessPermissionType requestedPermissions, IMediaAccessCallback callback)
		{
			try
			{
				// Only types both requested and permitted are granted: asking for camera and
				// microphone when only microphone is permitted grants microphone alone. No overlap
				// falls through to false.
				var allow = requestedPermissions & permittedMedia;
				if (allow != MediaAccessPermissionType.None && IsAllowed(requestingOrigin))
				{
					using (callback)
					{
						callback.Continue(allow);
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				tracker.TrackException(ex);
			}

			// Any refusal or exception ends here without calling the callback.
			return false;
		}

		public bool OnShowPermissionPrompt(
			IWebBrowser chromiumWebBrowser,
			IBrowser browser,
			ulong promptId,
			string requestingOrigin,
			PermissionRequestType requestedPermissions,
			IPermissionPromptCallback callback)
		{
			return false;
		}

		public void OnDismissPermissionPrompt(
			IWebBrowser chromiumWebBrowser,
			IBrowser browser,
			ulong promptId,
			PermissionRequestResult result)
		{
		}

		private bool IsAllowed(string requestingOrigin)
		{
			var allowed = allowedHost;
			if (string.IsNullOrEmpty(allowed))
			{
				return false;
			}

			var requestingHost = NormalizeToHost(requestingOrigin);
			if (string.IsNullOrEmpty(requestingHost))
			{
				return false;
			}

			// The comparison ignores case, scheme and port.
			return !string.IsNullOrEmpty(requestingHost) && requestingHost.Equals(allowed, StringComparison.OrdinalIgnoreCase);
		}

		private string NormalizeToHost(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
				return null;

			var v = value.Trim();

			// If it's already a URL (http, https, file, about, etc.) -> extract Host
			if (Uri.TryCreate(
					v.IndexOf(Uri.SchemeDelimiter, StringComparison.Ordinal) >= 0 ? v : Uri.UriSchemeHttps + Uri.SchemeDelimiter + v,
					UriKind.Absolute,
					out var uri) &&
				!string.IsNullOrEmpty(uri.Host))
			{
				// For http/https this gives the hostname, for 'file' it's usually empty/localhost
				return uri.Host;
			}

			// Otherwise assume the string is a hostname already
			return v;
		}
	}
}
