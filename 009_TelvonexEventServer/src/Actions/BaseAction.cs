/*
 * Base of every executable action: each instance takes its own tracker copy and supplies an
 * asynchronous run that reports success.
 */
namespace Telvonex.EventServer.Actions
{
    using System.Threading.Tasks;
    using Telvonex.ApplicationTracking;

    internal abstract class BaseAction
    {
        public BaseAction()
        {
            // A copy per action keeps properties such as ActionType set on one action from
            // reaching the others.
            this.TrackerInstance = Tracker.Instance.CopyMe();
        }

        public ITracker TrackerInstance { get; }

        public abstract Task<bool> ExecuteAsync();
    }
}
