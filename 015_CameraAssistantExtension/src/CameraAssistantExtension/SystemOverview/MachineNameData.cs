/*
 * Pairs a handler-assigned machine id with the machine's display name.
 */
namespace CameraAssistantExtension.SystemOverview
{
    internal class MachineNameData
    {
        public int MachineId { get; set; }

        public string MachineName { get; set; }
    }
}
