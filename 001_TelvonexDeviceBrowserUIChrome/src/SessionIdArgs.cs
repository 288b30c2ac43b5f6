/*
 * Carries one session-id cookie value from a cookie visitor to FoundSessionId subscribers; the
 * value is fixed at construction.
 */
using System;

namespace Telvonex.DeviceBrowser.UI.Chrome
{
    internal class SessionIdArgs : EventArgs
    {
        private string sessionId;

        public SessionIdArgs(string sessionId)
        {
            this.sessionId = sessionId;
        }

        public string SessionId
        {
            get { return sessionId; }
        }

    }
}
