// Stand-in for the VMS SDK (VideoOS.*): a camera of the site file as the configuration sees it (name, channel, the
// path of its hardware's camera folder). See the README.
using System.Linq;

namespace VideoOS.Platform.ConfigurationItems
{
    public class Camera
    {
        private readonly Item item;

        /// <summary>Throws PathNotFoundMIPException when the site has no such camera.</summary>
        public Camera(FQID fqid)
        {
            item = Configuration.Instance.GetItem(fqid);
            if (item == null || item.FQID.Kind != Kind.Camera)
            {
                throw new PathNotFoundMIPException("No camera " + fqid?.ObjectId);
            }
        }

        public string Name => item.Name;

        /// <summary>The site's "Channel", else the camera's place among its hardware's cameras.</summary>
        public int Channel => item.Properties.TryGetValue("Channel", out var channel)
            ? int.Parse(channel)
            : item.GetParent()?.GetChildren().Where(c => c.FQID.Kind == Kind.Camera).ToList().IndexOf(item) ?? 0;

        public string ParentPath => item.GetParent() == null ? null : "Hardware[" + item.GetParent().FQID.ObjectId + "]/CameraFolder";
    }
}
