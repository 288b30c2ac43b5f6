// Stand-in for the VMS SDK (VideoOS.*): how this program is logged on to a site (its management server, user, token). See the README.
using System;
using System.Net;

namespace VideoOS.Platform.Login
{
    public class LoginSettings
    {
        public Guid Guid { get; set; }
        public string ServerType { get; set; }
        public Uri Uri { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }

        /// <summary>A basic (VMS) user rather than a Windows user.</summary>
        public bool IsBasicUser { get; set; }

        /// <summary>The token the site hands out at logon (the stand-in makes one per logon).</summary>
        public string Token { get; set; }

        /// <summary>The user's id in the site file.</summary>
        public string UserIdentity { get; set; }

        public UserInformation UserInformation { get; set; }

        public string FullyQualifiedUserName => string.IsNullOrEmpty(Domain) || IsBasicUser ? "[BASIC]\\" + UserName : Domain + "\\" + UserName;

        public NetworkCredential NetworkCredential => new NetworkCredential(UserName, Password, Domain);
    }
}
