// Stand-in for the VMS SDK (VideoOS.*): hands out the alarm client of a site's Event Server. See the README.
namespace VideoOS.Platform.Proxy.AlarmClient
{
    public class AlarmClientManager
    {
        public IAlarmClient GetAlarmClient(ServerId serverId)
        {
            return new EventServerAlarmClient(serverId);
        }
    }
}
