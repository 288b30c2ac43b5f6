// Stand-in for the VMS SDK (VideoOS.*): the logons of this program, one per site (the site's management server and
// each child site's), made with the site file's logon user. See the README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.Login
{
    public static class LoginSettingsCache
    {
        private static readonly object sync = new object();
        private static List<LoginSettings> loginSettings;
        private static SiteFile loggedOnTo;

        public static List<LoginSettings> LoginSettings
        {
            get
            {
                // Read from several threads: one of them logs on to a newly loaded site while the others wait.
                lock (sync)
                {
                    var site = SiteFile.Current;
                    if (loginSettings == null || loggedOnTo != site)
                    {
                        loggedOnTo = site;
                        var user = site.LogonUser;
                        loginSettings = new[] { site.ManagementServer }.Concat(site.SiteItem.GetChildren()).Select(s => s.FQID.ServerId)
                            .Select(s => new LoginSettings
                            {
                                Guid = s.Id,
                                ServerType = s.ServerType,
                                Uri = s.Uri,
                                UserName = (string)user?["name"],
                                Password = (string)user?["password"],
                                Domain = (string)user?["domain"],
                                IsBasicUser = (bool?)user?["basic"] ?? true,
                                UserIdentity = (string)user?["id"],
                                Token = "TOKEN#" + Guid.NewGuid().ToString("N"),
                                UserInformation = new UserInformation { AccountName = (string)user?["name"], DisplayName = (string)user?["displayName"] ?? (string)user?["name"], Sid = (string)user?["sid"] }
                            }).ToList();
                    }
                    return loginSettings;
                }
            }
        }

        public static LoginSettings GetLoginSettings(ServerId serverId)
        {
            return serverId == null ? null : GetLoginSettings(serverId.Id);
        }

        /// <summary>The logon of the site the server belongs to: every server of a site answers with the site's.</summary>
        public static LoginSettings GetLoginSettings(Guid serverGuid)
        {
            for (var item = SiteFile.Current.Find(serverGuid, Guid.Empty); item != null; item = item.GetParent())
            {
                var login = LoginSettings.FirstOrDefault(l => l.Guid == item.FQID.ObjectId);
                if (login != null)
                {
                    return login;
                }
            }
            return null;
        }

        public static LoginSettings GetLoginSettings(FQID fqid)
        {
            return GetLoginSettings(fqid?.ServerId);
        }
    }
}
