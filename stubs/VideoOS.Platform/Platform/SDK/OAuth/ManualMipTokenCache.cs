// Stand-in for the VMS SDK (VideoOS.*): holds the access token a program was handed, which the SDK environment logs on
// with. See the README.
using System;

namespace VideoOS.Platform.SDK.OAuth
{
    public class ManualMipTokenCache : IDisposable
    {
        public ManualMipTokenCache(string accessToken)
        {
            AccessToken = accessToken;
        }

        internal string AccessToken { get; private set; }

        public void UpdateAccessToken(string accessToken)
        {
            AccessToken = accessToken;
        }

        public void Dispose()
        {
            AccessToken = null;
        }
    }
}
