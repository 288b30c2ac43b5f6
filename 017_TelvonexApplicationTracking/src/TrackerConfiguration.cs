namespace Telvonex.ApplicationTracking
{
    /// <summary>
    /// The telemetry connection a tracker is set up with.
    /// </summary>
    public class TrackerConfiguration
    {
        public TrackerConfiguration(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; }
    }
}
