/*
 * Walks the CEF cookie store in one of two modes chosen before the visit starts. By default it
 * captures the session id: `Visit` runs once per cookie, and a cookie whose name upper-cases to
 * SESSION-ID sets `SessionId` and raises `FoundSessionId`. After `DeleteSessionCookies` it instead
 * marks the session cookies for deletion. `Dispose` raises `VisitEnded`, so callers learn that the
 * walk is over even when it found nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using Telvonex.ApplicationTracking;
using CefSharp;
using Cookie = CefSharp.Cookie;

namespace Telvonex.WebBrowser.Chromium.Private
{
	[SuppressMessage("ReSharper", "UnusedMember.Local")]
	[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local")]
	[SuppressMessage("ReSharper", "UnusedParameter.Local")]
	[SuppressMessage("Globalization", "CA1304:Specify CultureInfo", Justification = "Unnecessary")]
	[SuppressMessage("Globalization", "CA1311:Specify a culture or use an invariant version", Justification = "Unnecessary")]
	[SuppressMessage("Globalization", "CA1307:Specify StringComparison", Justification = "Unnecessary")]
	[SuppressMessage("Design", "CA1040:Avoid empty interfaces", Justification = "Unnecessary")]
	[SuppressMessage("Maintainability", "CA1508:Avoid dead conditional code", Justification = "<Pending>")]
	[Localizable(false)]
	internal class CookieVisitor : ICookieVisitor, IDisposable
	{
		#region private fields

		private readonly ITracker tracker;
		#endregion

		#region public properties

		public Dictionary<string, System.Net.Cookie> AllCookies { get; } = new Dictionary<string, System.Net.Cookie>();
		public CookieVisitor(ITracker tracker)
		{
			this.tracker = tracker;
			IsReady = true;
			deleteSessionCookies = false;
		}

		#endregion

		#region events

		public event SessionIdArgsEventHandler FoundSessionId;

		/// <summary>
		/// Raised once the visit has ended, with or without a session id.
		/// </summary>
		public event EventHandler VisitEnded;

		#endregion
		#region public and internal properties

		public string SessionId { get; private set; }
		public bool IsReady { get; set; }
		#endregion

		#region indexer

		/// <summary>
		/// Returns null for an unknown name instead of throwing.
		/// </summary>
		public System.Net.Cookie this[string name] => AllCookies.ContainsKey(name) ? AllCookies[name] : null;
		#endregion

		#region private fields

		private bool deleteSessionCookies = false;

		#endregion
		#region methods and event handlers

		/// <summary>
		/// Takes effect only for cookies visited after this call, because `Visit` reads the flag
		/// cookie by cookie. It also stops session id capture for those cookies.
		/// </summary>
		public void DeleteSessionCookies() => deleteSessionCookies = true;

		/// <summary>
		/// return true to continue visiting cookies, false to stop
		/// </summary>
		public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
		{                       
            if (deleteSessionCookies)
			{
				// In deletion mode the names are compared exactly, so "Session-Id" is kept here,
				// though capture mode would match it.
				if ( cookie.Name == "JSESSIONID" || cookie.Name == "session-id")
				{
					deleteCookie = true;
					return true;
				}
			}
			else if (cookie.Name.ToUpperInvariant() == "SESSION-ID")
			{
				SessionId = cookie.Value;
				OnFoundSessionId(new SessionIdArgs(cookie.Value));
			}

			// Always true, so every cookie is visited whether or not it matched.
			return true;
		}

		#region IDisposable members

		/// <summary>
		/// The engine disposes the visitor when the visit ends, also when there is no cookie to visit.
		/// </summary>
		public void Dispose()
		{
			// Raised on each call to `Dispose`.
			VisitEnded?.Invoke(this, EventArgs.Empty);
		}

		#endregion
		#endregion

		#region inner raisers

		protected virtual void OnFoundSessionId(SessionIdArgs sessionID)
		{
			// Handler exceptions are tracked and swallowed, so a failing subscriber does not break
			// the cookie visit.
			try
			{
				FoundSessionId?.Invoke(this, sessionID);
			}
			catch (Exception e)
			{
				tracker.TrackException(e);
			}

		}
		#endregion
	}
}
