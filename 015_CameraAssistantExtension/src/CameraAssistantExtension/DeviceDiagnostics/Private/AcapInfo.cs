/*
 * Record of one device application; its property names become the keys of each ACAP Info
 * collection.
 */
namespace CameraAssistantExtension.DeviceDiagnostics.Private
{
    internal class AcapInfo
    {
        public string AcapId { get; set; }
        public string AcapNumber { get; set; }
        public string AcapVersion { get; set; }
        public string Generation { get; set; }
        public string Status { get; set; }
    }
}
