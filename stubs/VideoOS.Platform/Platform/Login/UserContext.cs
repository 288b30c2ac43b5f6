// Stand-in for the VMS SDK (VideoOS.*): the logged-on user of a server. See the README.
namespace VideoOS.Platform.Login
{
    public class UserContext
    {
        private readonly ServerId serverId;

        private UserContext(ServerId serverId)
        {
            this.serverId = serverId;
        }

        internal static UserContext For(ServerId serverId) => new UserContext(serverId);

        public LoginSettings GetLoginSettings(FQID fqid)
        {
            return LoginSettingsCache.GetLoginSettings(fqid?.ServerId ?? serverId);
        }
    }
}
