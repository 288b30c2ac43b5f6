/*
 * Checks that the dewarp configure toolbar button sends the message the view item reacts to. A
 * view is built with the plugin's single view item, and a manager and a window item are attached
 * to it. The ConfigureDewarper toolbar plugin's button is bound to that view item and window. A
 * receiver on SetViewItemBackgroundMessage then collects what the button's Activate sends, and the
 * payload is compared with the view item and window.
 */
using System.Collections.Generic;
using System.Linq;
using PelreTro;
using PelreTro.Client;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Xunit;

namespace Telvonex.Tests.Dewarp
{
    /// <summary>
    /// Shares one collection with the other site tests, so the site loaded in the constructor is
    /// not changed by another test while this one runs.
    /// </summary>
    [Collection("VideoOS site")]
    public class ToolbarTests
    {
        public ToolbarTests()
        {
            SiteFile.Load(SiteFile.DefaultPath());
        }

        /// <summary>
        /// The configure button's message is the one the view item's receiver (registered on
        /// SetViewItemBackgroundMessage) acts on: type ConfigureDewarper, this view item (its index in
        /// the view is the manager's ObjectIdString) and this window. The WPF control itself does not
        /// load under Mono, so the receiver's match is followed here.
        /// </summary>
        [Fact]
        public void ConfigureButtonSendsTheMessageTheViewItemActsOn()
        {
            // The using block closes the loaded plugins even when an assertion throws.
            using (var plugin = new DewarpPlugin())
            {
                var definition = plugin.Definition;
                // Single throws unless the definition has exactly one view item plugin.
                var viewItemPlugin = definition.ViewItemPlugins.Single();
                var view = new ViewAndLayoutItem();
                view.InsertViewItemPlugin(0, viewItemPlugin, new Dictionary<string, string>());
                // A window item with a new random ObjectId, so matching WindowFQID below can only
                // come from this button.
                var window = new Item(new FQID(null, System.Guid.Empty, System.Guid.NewGuid(), FolderType.No, Kind.Window), "Window");
                var manager = viewItemPlugin.GenerateViewItemManager();
                manager.ViewItemInstance = view.GetChildren()[0];

                // Cast throws if any toolbar plugin is not a SetViewItemToolbarPlugin; Single then
                // requires exactly one with the ConfigureDewarper message type.
                var configure = definition.ViewItemToolbarPlugins.Cast<SetViewItemToolbarPlugin>()
                    .Single(p => p._messageType == VideoDewarpDefinition.MessageType.ConfigureDewarper);
                configure.Init();
                var button = configure.GenerateViewItemToolbarPluginInstance();
                button.Init(view.GetChildren()[0], window);

                var received = new List<MessageData>();
                // The receiver only records the message data and returns null.
                var registration = EnvironmentManager.Instance.RegisterReceiver((m, d, s) =>
                {
                    received.Add((MessageData)m.Data);
                    return null;
                }, new MessageIdFilter(VideoDewarpDefinition.SetViewItemBackgroundMessage));
                // Unregistering in finally stops the receiver from collecting messages after this
                // test, even if Activate throws.
                try
                {
                    button.Activate();
                }
                finally
                {
                    EnvironmentManager.Instance.UnRegisterReceiver(registration);
                }

                // Single fails if Activate sent no message or more than one.
                var data = received.Single();
                Assert.Equal(VideoDewarpDefinition.MessageType.ConfigureDewarper, data.MessageType);
                // The manager's ObjectIdString is parsed as the view item's index, so "0" selects
                // the only child inserted above.
                var viewItem = view.GetChildren()[int.Parse(manager.FQID.ObjectIdString)];
                Assert.True(data.ViewItemInstanceFQID.Equals(viewItem.FQID));
                Assert.True(data.WindowFQID.Equals(window.FQID));
                Assert.Contains(VideoDewarpDefinition.VideoDewarpingViewItemPlugin, configure.ViewItemToolbarPlaceDefinition.ViewItemIds);
            }
        }
    }
}
