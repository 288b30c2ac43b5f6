// Stand-in for the VMS SDK (VideoOS.*): the driver commands of a container by their command text ("GET:path", "POST:path"). See the README.
using System;
using System.Collections.Concurrent;
using VideoOS.Platform.DriverFramework.Exceptions;

namespace VideoOS.Platform.DriverFramework.Managers
{
    public class CommandManager
    {
        private readonly ConcurrentDictionary<string, BaseCommand> commands = new ConcurrentDictionary<string, BaseCommand>(StringComparer.OrdinalIgnoreCase);

        public void RegisterCommand(string command, BaseCommand handler)
        {
            commands[command] = handler;
        }

        /// <summary>The framework's call: runs the command registered under that text for the device.</summary>
        internal string Execute(string command, string deviceId, string parameter)
        {
            if (!commands.TryGetValue(command ?? string.Empty, out var handler))
            {
                throw new MIPDriverException("Unsupported driver command: " + command);
            }
            return handler.Execute(deviceId, parameter);
        }
    }
}
