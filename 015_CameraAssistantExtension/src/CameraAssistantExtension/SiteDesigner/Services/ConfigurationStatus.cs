/*
 * Holds a read-only title and progress value; the progress is given directly or computed as
 * completed over total.
 */
namespace CameraAssistantExtension.SiteDesigner.Services
{
    internal class ConfigurationStatus
    {
        public ConfigurationStatus(string title, double progress)
        {
            this.Title = title;
            this.Progress = progress;
        }

        /// <summary>
        /// Both counts are cast to double before dividing, so 3 of 4 gives 0.75 rather than integer
        /// 0.
        /// </summary>
        public ConfigurationStatus(string title, int complete, int total)
            : this(title, (double)complete / (double)total)
        {
        }

        public string Title { get; }

        public double Progress { get; }
    }
}
