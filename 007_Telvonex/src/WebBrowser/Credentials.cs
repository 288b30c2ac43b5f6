using System;

namespace Telvonex.WebBrowser
{
    /// <summary>
    /// Contains user credentials for a specific host.
    /// </summary>
    [Serializable]
    public class Credentials
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Credentials"/> class.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="host">The host.</param>
        public Credentials(string username, string password, string host)
        {
            // Values are stored as given, with no null or empty check. The class is serializable
            // so it can cross the IPC boundary by value.
            this.Username = username;
            this.Password = password;
            this.Host = host;
        }

        /// <summary>
        /// Gets the username.
        /// </summary>
        public string Username { get; }

        /// <summary>
        /// Gets the password.
        /// </summary>
        public string Password { get; }

        /// <summary>
        /// Gets the host.
        /// </summary>
        public string Host { get; }
    }
}
