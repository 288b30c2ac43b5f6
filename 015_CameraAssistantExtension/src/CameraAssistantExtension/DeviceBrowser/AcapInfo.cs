namespace CameraAssistantExtension.DeviceBrowser
{
    /// <summary>
    /// One application installed on a device, as the device's application list or package manager
    /// reports it. AcapNumber is the store's number of the application (0 when unknown).
    /// </summary>
    internal class AcapInfo
    {
        public string Id { get; set; }

        public int AcapNumber { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string ConfigurationPage { get; set; }

        public bool IsStopped { get; set; }

        public int Generation { get; set; }
    }
}
