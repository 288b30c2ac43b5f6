using System.Threading.Tasks;

namespace Telvonex.ApplicationTracking
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Records the task's failure with the tracker once it has run; the task itself is
        /// returned unchanged.
        /// </summary>
        public static Task Track(this Task task, ITracker tracker, string description = null)
        {
            task.ContinueWith(
                t => tracker.TrackError("Task failed" + (description != null ? ": " + description : string.Empty), t.Exception?.InnerException),
                TaskContinuationOptions.OnlyOnFaulted);
            return task;
        }
    }
}
