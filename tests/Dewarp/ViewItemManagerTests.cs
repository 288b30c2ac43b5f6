/*
 * Checks how the dewarp view item manager stores its settings in the view item's Properties
 * dictionary. One manager writes every setting into an item, and a second manager built by
 * NewManager reads them back with LoadProperties. Another test loads a dictionary with a single
 * entry and checks the values a new view item starts with. Each test loads the site file and its
 * own DewarpPlugin, and Dispose closes it.
 */
using System.Collections.Generic;
using System.Linq;
using PelreTro.Client;
using PelreTro.Client.Data;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using Xunit;

namespace Telvonex.Tests.Dewarp
{
    [Collection("VideoOS site")]
    public class ViewItemManagerTests : System.IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own loaded
        /// plugin, closed in Dispose.
        /// </summary>
        private readonly DewarpPlugin plugin;

        public ViewItemManagerTests()
        {
            SiteFile.Load(SiteFile.DefaultPath());
            plugin = new DewarpPlugin();
        }

        public void Dispose()
        {
            plugin.Dispose();
        }

        /// <summary>
        /// Each call makes a separate manager from the definition's single view item plugin, so the
        /// reloaded manager shares no fields with the first one.
        /// </summary>
        private ZalmeLixViewItemManager NewManager()
        {
            return (ZalmeLixViewItemManager)plugin.Definition.ViewItemPlugins.Single().GenerateViewItemManager();
        }

        [Fact]
        public void SettingsKeptInTheViewItemComeBackInANewManager()
        {
            // First throws unless the default site file has a camera named "Parking camera".
            var camera = Configuration.Instance.GetItemsByKind(Kind.Camera).First(c => c.Name == "Parking camera");
            // The manager writes its settings into this empty dictionary, and only this dictionary
            // is handed to the second manager.
            var viewItem = new Item { Properties = new Dictionary<string, string>() };
            var manager = NewManager();
            manager.ViewItemInstance = viewItem;
            manager.SelectedCamera = camera;
            // The enum is turned into its string form, which comes back below as "Desk".
            manager.CameraMount = CameraMountDescription.AsString(DeviceMount.Desk);
            manager.CameraModel = "TELVONEX M3245";
            manager.CameraView = ViewTypeDescription.AsString(ViewType.Panorama);
            manager.CameraViewCheckBox = true;
            manager.CustomTransform = "{\"wide\":{\"Item1\":\"AAEC\",\"Item2\":\"Wide\"}}";
            manager.Identifier = "view-1";
            manager.Position = "1;90;10;-5;#Home";
            manager.RollPitch = "1.5;-2";
            manager.SelectedTransform = "wide";
            manager.WideView = true;

            // The second manager reads only from viewItem.Properties.
            var reloaded = NewManager();
            reloaded.LoadProperties(viewItem.Properties);

            // Only ObjectId is compared, because the reloaded camera is looked up again and need
            // not be the same Item object.
            Assert.Equal(camera.FQID.ObjectId, reloaded.SelectedCamera.FQID.ObjectId);
            Assert.Equal("Desk", reloaded.CameraMount);
            Assert.Equal("TELVONEX M3245", reloaded.CameraModel);
            Assert.Equal("Panorama", reloaded.CameraView);
            Assert.True(reloaded.CameraViewCheckBox);
            // The transform JSON is compared with the first manager's own value, so it must come
            // back unchanged.
            Assert.Equal(manager.CustomTransform, reloaded.CustomTransform);
            Assert.Equal("view-1", reloaded.Identifier);
            Assert.Equal("1;90;10;-5;#Home", reloaded.Position);
            Assert.Equal("1.5;-2", reloaded.RollPitch);
            Assert.Equal("wide", reloaded.SelectedTransform);
            Assert.True(reloaded.WideView);
        }

        [Fact]
        public void AViewItemWithoutSettingsStartsAsANormalViewOfAWallCamera()
        {
            var manager = NewManager();
            // Only WideView is given, as "True". The asserts below still expect WideView false,
            // along with no camera, Wall mount, Normal view and empty Position and
            // CustomTransform.
            manager.LoadProperties(new Dictionary<string, string> { ["WideView"] = "True" });

            Assert.Null(manager.SelectedCamera);
            Assert.Equal("Wall", manager.CameraMount);
            Assert.Equal("Normal", manager.CameraView);
            Assert.Equal("", manager.Position);
            Assert.Equal("", manager.CustomTransform);
            Assert.False(manager.WideView);
        }
    }
}
