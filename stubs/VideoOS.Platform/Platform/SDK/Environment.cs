// Stand-in for the VMS SDK (VideoOS.*): the SDK environment of a program of its own: it is initialized, is given the
// servers it may log on to with their token source, and logs on to the site's management server. See the README.
using System;
using System.Collections.Generic;
using VideoOS.Platform.SDK.OAuth;

namespace VideoOS.Platform.SDK
{
    public static class Environment
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<Uri, ManualMipTokenCache> servers = new Dictionary<Uri, ManualMipTokenCache>();
        private static bool initialized;

        /// <summary>The management server this program is logged on to; null when it is not.</summary>
        internal static Uri LoggedOnServer { get; private set; }

        public static void Initialize()
        {
            initialized = true;
        }

        public static void UnInitialize()
        {
            Logout();
            RemoveAllServers();
            initialized = false;
        }

        /// <summary>Adds a server whose log-on uses the token in the cache.</summary>
        public static void AddServerOAuth(bool secureOnly, Uri serverUri, ManualMipTokenCache tokenCache, bool masterOnly)
        {
            lock (sync)
            {
                CheckInitialized();
                servers[serverUri] = tokenCache;
            }
        }

        /// <summary>Logs on to an added server: it must be the site's management server and its token cache must hold a token.</summary>
        public static void Login(Uri serverUri, Guid integrationId, string integrationName, string integrationVersion, string manufacturerName, bool masterOnly)
        {
            lock (sync)
            {
                CheckInitialized();
                if (!servers.TryGetValue(serverUri, out var tokenCache))
                {
                    throw new ArgumentMIPException("The server " + serverUri + " has not been added");
                }
                var managementServer = SiteFile.Current.ManagementServer.FQID.ServerId.Uri;
                if (Uri.Compare(managementServer, serverUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    throw new CommunicationMIPException("No management server at " + serverUri);
                }
                if (string.IsNullOrEmpty(tokenCache.AccessToken))
                {
                    throw new NotAuthorizedMIPException("No access token to log on to " + serverUri);
                }
                LoggedOnServer = serverUri;
            }
        }

        public static void Logout()
        {
            LoggedOnServer = null;
        }

        public static void RemoveAllServers()
        {
            lock (sync)
            {
                servers.Clear();
            }
        }

        private static void CheckInitialized()
        {
            if (!initialized)
            {
                throw new InvalidOperationException("The SDK environment is not initialized");
            }
        }
    }
}
