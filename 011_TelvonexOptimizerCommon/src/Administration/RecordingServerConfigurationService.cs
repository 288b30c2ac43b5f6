/*
 * Finds drivers and hardware under a recording server's folders by id, and adds or deletes
 * hardware. Each of these calls blocks the calling thread while it polls the server's task, with
 * pauses of TaskPollInterval between reads.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// The recording server's hardware through the configuration API. Adding and deleting are the
    /// server's own methods: the first call returns the form to fill, the second runs it and
    /// returns a task that is polled until it ends.
    /// </summary>
    [Localizable(false)]
    public class RecordingServerConfigurationService : BaseConfigurationService, IRecordingServerConfigurationService
    {
        private static readonly TimeSpan TaskPollInterval = TimeSpan.FromMilliseconds(500);

        public RecordingServerConfigurationService(ServerId serverId) : base(serverId)
        {
        }

        public bool TryGetHardwareDriverById(ConfigurationItem recordingServer, string driverId, out ConfigurationItem hardwareDriver)
        {
            // Null when the folder has no children or none matches, and then this returns false.
            hardwareDriver = FindChild(recordingServer.Path + "/HardwareDriverFolder", driverId);
            return hardwareDriver != null;
        }

        public bool TryGetHardwareById(ConfigurationItem recordingServer, string hardwareId, out ConfigurationItem hardware)
        {
            hardware = FindChild(recordingServer.Path + "/HardwareFolder", hardwareId);
            return hardware != null;
        }

        public ConfigurationItem AddHardware(ConfigurationItem recordingServer, string address, string driverPath, string userName, string password)
        {
            // This first call only returns the form; the properties set below stay local until the
            // second call sends the filled form.
            ConfigurationItem form = ConfigurationService.InvokeMethod(recordingServer, "AddHardware");
            form.SetPropertyNoServerValidation("HardwareAddress", address);
            form.SetPropertyNoServerValidation("HardwareDriverPath", driverPath);
            form.SetPropertyNoServerValidation("UserName", userName);
            form.SetPropertyNoServerValidation("Password", password);

            ConfigurationItem task = WaitForTask(ConfigurationService.InvokeMethod(form, "AddHardware"));
            // The finished task's Path property holds the path of the new hardware, which is read
            // back from the server so the caller gets the stored item.
            return ConfigurationService.GetItem(ConfigApiHelper.GetProperty(task, "Path").Value);
        }

        public void DeleteHardware(ConfigurationItem hardware)
        {
            // The delete method belongs to the hardware's parent folder, so the form is taken from
            // the item at ParentPath and ItemSelection names the hardware to remove.
            ConfigurationItem form = ConfigurationService.InvokeMethod(ConfigurationService.GetItem(hardware.ParentPath), "DeleteHardware");
            form.SetPropertyNoServerValidation("ItemSelection", hardware.Path);
            WaitForTask(ConfigurationService.InvokeMethod(form, "DeleteHardware"));
        }

        /// <summary>
        /// A task that ends in an error throws with the server's error text.
        /// </summary>
        private ConfigurationItem WaitForTask(ConfigurationItem task)
        {
            // Loops while the task has a State other than Success; a task with no State property
            // ends the loop at once and is returned unchanged. Error throws, and any other state
            // waits 500 ms and then rereads the task by its path.
            while (ConfigApiHelper.GetProperty(task, "State")?.Value is string state && state != "Success")
            {
                if (state == "Error")
                {
                    throw new ConfigApiException(ConfigApiHelper.GetProperty(task, "ErrorText")?.Value);
                }
                Thread.Sleep(TaskPollInterval);
                task = ConfigurationService.GetItem(task.Path);
            }
            return task;
        }

        private ConfigurationItem FindChild(string folderPath, string id)
        {
            // Matches the id as a bracketed part anywhere in the child's path, ignoring case; for
            // example id "abc" matches the path "Hardware[ABC]". The first match wins, and a
            // folder with no children gives null.
            return ConfigurationService.GetChildItems(folderPath)?
                .FirstOrDefault(c => c.Path.IndexOf("[" + id + "]", StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
