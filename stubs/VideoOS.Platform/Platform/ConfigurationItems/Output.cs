// Stand-in for the VMS SDK (VideoOS.*): a output of the site file as the configuration sees it. See the README.
namespace VideoOS.Platform.ConfigurationItems
{
    public class Output
    {
        private readonly Item item;

        /// <summary>Throws PathNotFoundMIPException when the site has no such output.</summary>
        public Output(FQID fqid)
        {
            item = Configuration.Instance.GetItem(fqid);
            if (item == null || item.FQID.Kind != Kind.Output)
            {
                throw new PathNotFoundMIPException("No output " + fqid?.ObjectId);
            }
        }

        public string Name => item.Name;
    }
}
