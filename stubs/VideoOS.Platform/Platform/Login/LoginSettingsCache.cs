// Stand-in for the VMS SDK (VideoOS.*): the logons of this program, one per server of the site, made with the
// site file's logon user. See the README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.Login
{
    public static class LoginSettingsCache
    {
        private static List<LoginSettings> loginSettings;
        private static SiteFile loggedOnTo;

        public static List<LoginSettings> LoginSettings
        {
            get
            {
                var site = SiteFile.Current;
                if (loginSettings == null || loggedOnTo != site)
                {
                    loggedOnTo = site;
                    var user = site.LogonUser;
                    loginSettings = Configuration.Instance.GetItemsByKind(Kind.Server)
                        .Select(s => s.FQID.ServerId).Where(s => s != null).GroupBy(s => s.Id).Select(g => g.First())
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

        public static LoginSettings GetLoginSettings(ServerId serverId)
        {
            return serverId == null ? null : GetLoginSettings(serverId.Id);
        }

        public static LoginSettings GetLoginSettings(Guid serverGuid)
        {
            return LoginSettings.FirstOrDefault(l => l.Guid == serverGuid);
        }

        public static LoginSettings GetLoginSettings(FQID fqid)
        {
            return GetLoginSettings(fqid?.ServerId);
        }
    }
}
