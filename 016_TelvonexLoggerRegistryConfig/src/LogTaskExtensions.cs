using System.Threading.Tasks;

namespace Telvonex.LoggerRegistryConfig
{
    public static class LogTaskExtensions
    {
        /// <summary>
        /// Writes the task's failure to the log once it has run; the task itself is returned
        /// unchanged, for callers that start it without waiting.
        /// </summary>
        public static Task LogError(this Task task)
        {
            task.ContinueWith(
                t => Log.Error("Task failed", t.Exception?.InnerException),
                TaskContinuationOptions.OnlyOnFaulted);
            return task;
        }
    }
}
