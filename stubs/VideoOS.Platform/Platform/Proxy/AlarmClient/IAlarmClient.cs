// Stand-in for the VMS SDK (VideoOS.*): the Event Server's alarm and event service as the client sees it. See the README.
using VideoOS.Platform.Proxy.Alarm;

namespace VideoOS.Platform.Proxy.AlarmClient
{
    public interface IAlarmClient
    {
        /// <summary>The event lines that meet the filter, newest first, from index start on, at most count.</summary>
        EventLine[] GetEventLines(int start, int count, EventFilter filter);
    }
}
