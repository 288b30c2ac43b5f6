// Stand-in for the VMS SDK (VideoOS.*): the managers of one hardware of a driver (connection, configuration, speakers) and its driver commands. See the README.
using VideoOS.Platform.DriverFramework.Managers;

namespace VideoOS.Platform.DriverFramework
{
    public class Container
    {
        public Container(DriverDefinition definition)
        {
            Definition = definition;
            CommandManager = new CommandManager();
        }

        public DriverDefinition Definition { get; }

        public ConnectionManager ConnectionManager { get; protected set; }

        public ConfigurationManager ConfigurationManager { get; protected set; }

        public SpeakerManager SpeakerManager { get; protected set; }

        public CommandManager CommandManager { get; }
    }
}
