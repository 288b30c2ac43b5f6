/*
 * Holds one SDK login for one user. The constructor validates the login info, builds a manual
 * token cache from the decrypted token and logs in to the server with OAuth. Later LoginInfo
 * assignments only replace the token in that same cache. Dispose logs out, removes the registered
 * servers and disposes the cache.
 */
extern alias SdkLog;
using System;
using Telvonex.MipSdkExtensions.Definitions;
using Telvonex.OptimizerCommon;
using VideoOS.Platform.SDK;
using VideoOS.Platform.SDK.OAuth;
using Environment = VideoOS.Platform.SDK.Environment;

namespace Telvonex.MipSdkExtensions
{
    /// <summary>
    /// VMS login session (single user/token only)
    /// </summary>
    internal class VmsSession : IVmsSession, IDisposable
    {
        private LoginInfo loginInfo;
        private ManualMipTokenCache tokenCache;
        private bool disposedValue;

        public VmsSession(LoginInfo loginInfo)
        {
            // Must come before Login, because the setter creates the token cache that
            // AddServerOAuth is given.
            LoginInfo = loginInfo;
            Login();
        }

        /// <inheritdoc />
        public LoginInfo LoginInfo
        {
            get => loginInfo;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                // The checks against the current value apply only after the first assignment, once
                // loginInfo is no longer null.
                if (loginInfo != null && value.UserSid != loginInfo.UserSid)
                {
                    throw new NotImplementedException($"Only one user session per instance is supported");
                }

                if (loginInfo != null && value.SecureOnly != loginInfo.SecureOnly)
                {
                    throw new InvalidOperationException($"Cannot change security mode");
                }

                // Compared in UTC, so a token that has expired by even a moment is rejected before
                // any state changes.
                if (value.ExpireTimeUtc < DateTime.UtcNow)
                {
                    throw new ArgumentException("Token provided already expired");
                }

                loginInfo = value;
                UpdateTokenCache();
            }
        }

        #region Dispose

        /// <summary>
        /// Disposes all resources
        /// </summary>
        /// <param name="disposing">If <c>true</c>, disposed through <see cref="IDisposable.Dispose"/></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Logout comes before RemoveAllServers, and the token cache is disposed last.
                    Environment.Logout();
                    Environment.RemoveAllServers();
                    tokenCache?.Dispose();
                }

                disposedValue = true;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        private void UpdateTokenCache()
        {
            var tokenEncryptor = new StringEncryptor();
            var accessToken = tokenEncryptor.Decrypt(LoginInfo.EncryptedToken);

            // The first call creates the cache; later calls update the existing object, which is
            // the one registered with the SDK in Login.
            if (tokenCache == null)
            {
                tokenCache = new ManualMipTokenCache(accessToken);
            }
            else
            {
                tokenCache.UpdateAccessToken(accessToken);
            }
        }

        private void Login()
        {
            var clientId = new Guid("F982CC24-E83B-4381-9F3C-C4DF9E75B5DF");
            var clientName = OptimizerCommon.Definitions.TelvonexProductName;
            var clientVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            var manufacturerName = "Telvonex Communications AB";

            // Registers the server with the cache so the SDK takes its access token from there,
            // then logs in with the client identity built above.
            Environment.AddServerOAuth(LoginInfo.SecureOnly, LoginInfo.ServerUri, tokenCache, true);

            Environment.Login(LoginInfo.ServerUri, clientId, clientName, clientVersion, manufacturerName, true);
        }
    }
}
