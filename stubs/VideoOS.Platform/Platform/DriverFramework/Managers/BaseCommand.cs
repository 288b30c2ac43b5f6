// Stand-in for the VMS SDK (VideoOS.*): a driver command a container registers; it answers with text. See the README.
namespace VideoOS.Platform.DriverFramework.Managers
{
    public abstract class BaseCommand
    {
        public abstract string Execute(string deviceId, string parameter);
    }
}
