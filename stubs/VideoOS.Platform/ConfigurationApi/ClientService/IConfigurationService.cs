// Stand-in for the VMS SDK (VideoOS.*): the management server's configuration API as a client calls it. See the README.
using VideoOS.ConfigurationAPI;

namespace VideoOS.ConfigurationApi.ClientService
{
    public interface IConfigurationService
    {
        ConfigurationItem GetItem(string path);

        ConfigurationItem[] GetChildItems(string path);

        ValidateResult ValidateItem(ConfigurationItem item);

        ValidateResult SetItem(ConfigurationItem item);

        ConfigurationItem InvokeMethod(ConfigurationItem item, string methodId);
    }
}
