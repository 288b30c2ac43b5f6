/*
 * Holds a Windows service name and the process name awaited after that service stops.
 */
namespace Telvonex.EventServer.UpgradeTasks
{
	internal class ServiceInfo
	{
		public ServiceInfo(string name, string processName)
		{
			Name = name;
			ProcessName = processName;
		}

		public string Name { get; }

		public string ProcessName { get; }
	}
}
