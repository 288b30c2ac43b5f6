/*
 * Walks the browser's cookies in one of two modes, chosen before the visit starts. In the default
 * mode, every cookie named session-id, in any letter case, updates SessionId and raises
 * FoundSessionId. After DeleteSessionCookies, cookies named exactly JSESSIONID or session-id are
 * marked for deletion instead. The engine disposes the visitor when the visit ends, and Dispose
 * raises VisitEnded; GetSessionId waits on the two events.
 */
using System;
using System.Collections.Generic;
using System.Net;
using CefSharp;
using Telvonex.LoggerRegistryConfig;
using Cookie = System.Net.Cookie;

namespace Telvonex.DeviceBrowser.UI.Chrome
{
    internal class CookieVisitor : ICookieVisitor
    {
        private bool deleteSessionCookies;
        private Dictionary<string, Cookie> cookies = new Dictionary<string, Cookie>();

        public event SessionIdArgsEventHandler FoundSessionId;

        /// <summary>
        /// Raised once the visit has ended, with or without a session id.
        /// </summary>
        public event EventHandler VisitEnded;

        public CookieVisitor()
        {
            IsReady = true;
            deleteSessionCookies = false;
        }

        public string SessionId { get; private set; }

        public Dictionary<string, Cookie> AllCookies
        {
            get { return cookies; }
        }

        public bool IsReady { get; set; }

        //
        // You can access cookies by name
        //
        public Cookie this[string name]
        {
            get
            {
                if (cookies.ContainsKey(name) == false)
                {
                    return null;
                }

                return cookies[name];
            }
        }

        public void DeleteSessionCookies()
        {
            deleteSessionCookies = true;
        }

        /// <summary>
        /// Returning true continues the visit in both modes.
        /// </summary>
        public bool Visit(CefSharp.Cookie cookie, int count, int total, ref bool deleteCookie)
        {
            if (deleteSessionCookies == false)
            {
                // The name is upper-cased before comparing, so Session-Id matches here. In delete
                // mode the match is exact, so Session-Id would be left alone there.
                if (cookie.Name.ToUpper() == "SESSION-ID")
                {
                    //There can be more than one "session-id", some are invalid
                    SessionId = cookie.Value;
                    OnFoundSessionId(new SessionIdArgs(cookie.Value));
                }
            }
            else
            {
                if (cookie.Name == "JSESSIONID" || cookie.Name == "session-id")
                {
                    deleteCookie = true;
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// The engine disposes the visitor when the visit ends, also when there is no cookie to visit.
        /// </summary>
        public void Dispose()
        {
            if (VisitEnded != null)
            {
                VisitEnded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Exceptions from handlers are tracked and not rethrown, so one failing subscriber doesn't
        /// end the cookie visit.
        /// </summary>
        protected virtual void OnFoundSessionId(SessionIdArgs sessionID)
        {
            try
            {
                if (FoundSessionId != null)
                {
                    FoundSessionId(this, sessionID);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }
    }
}
