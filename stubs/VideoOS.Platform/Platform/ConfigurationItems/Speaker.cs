// Stand-in for the VMS SDK (VideoOS.*): a speaker of the site file as the configuration sees it. See the README.
namespace VideoOS.Platform.ConfigurationItems
{
    public class Speaker
    {
        private readonly Item item;

        /// <summary>Throws PathNotFoundMIPException when the site has no such speaker.</summary>
        public Speaker(FQID fqid)
        {
            item = Configuration.Instance.GetItem(fqid);
            if (item == null || item.FQID.Kind != Kind.Speaker)
            {
                throw new PathNotFoundMIPException("No speaker " + fqid?.ObjectId);
            }
        }

        public string Name => item.Name;
    }
}
