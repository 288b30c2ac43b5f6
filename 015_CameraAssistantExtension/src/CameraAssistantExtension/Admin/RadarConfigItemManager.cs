/*
 * Builds a flat list of camera and server nodes from the platform configuration. It then picks out
 * cameras whose hardware driver reports a matching model name and offers them to the admin tree as
 * items. Init creates the tree view and registers a configuration-change receiver.
 * GenerateDetailUserControl runs the discovery, which also creates the Configuration API client
 * from the first server node, and passes that client to the detail control. GetItems reads the
 * tree filled by that discovery, so it returns an empty list until GenerateDetailUserControl has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Telvonex.LoggerRegistryConfig;
using ConfigAPIClient;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.UI;

namespace CameraAssistantExtension.Admin
{
    /// <summary>
    /// Item Manager for the RadarConfig
    /// </summary>
    public class RadarConfigItemManager : ItemManager
    {
        /// <summary>
        /// Created in FindInstalledRadars from the first Server node's host and port.
        /// FillRadarNodes reads it, and it is passed to the detail control, which gets null if no
        /// server node was found.
        /// </summary>
        private ConfigApiClient client = null;
        private CameraAssistantConfigUserControl _userControl;

        /// <summary>
        /// Registration token returned by RegisterReceiver for configuration-change messages.
        /// </summary>
        private object appReady;
        /// <summary>
        /// All nodes are added at root level, and each node's Tag holds the platform Item; GetItems
        /// reads them back from here.
        /// </summary>
        private TreeView treeViewItems;

        /// <summary>
        /// Default constructor for the RadarConfig Item Manager
        /// </summary>
        public RadarConfigItemManager()
        {
        }

        /// <summary>
        /// Called when the tree node is instantiated
        /// </summary>
        public override void Init()
        {
            Log.Init("PritaVan", "PritaVan");
            treeViewItems = new TreeView
            {
                Dock = DockStyle.Fill,
                Location = new System.Drawing.Point(0, 0),
                Name = "treeViewItems",
                Size = new System.Drawing.Size(605, 593),
                TabIndex = 14
            };
            // ApplicationReady runs for each SystemConfigurationChangedIndication, but it only
            // returns null, so a configuration change does not rebuild the tree.
            appReady =
                EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(ApplicationReady),
                    new MessageIdFilter(MessageId.System.SystemConfigurationChangedIndication));

            base.Init();
        }


        /// <summary>
        /// Finds the installed radars.
        /// </summary>
        private void FindInstalledRadars()
        {

            // Clearing first makes each call rebuild the list from scratch instead of appending to
            // the previous run.
            treeViewItems.Nodes.Clear();
            treeViewItems.ImageList = UI.Util.ImageList;
            // First pass: cameras and servers that report children are added as flat root nodes.
            FillNodes(Configuration.Instance.GetItemsByKind(Kind.Camera), treeViewItems.Nodes);
            foreach (TreeNode node in treeViewItems.Nodes)
            {
                var item = node.Tag as Item;
                Log.Info(item.Name);
                if (item != null)
                    try
                    {
                        // Children of each root node are appended to the same root collection, so
                        // the list stays flat and the same item can appear more than once;
                        // GetItems removes such duplicates by ObjectId.
                        FillNodes(item.GetChildren(), treeViewItems.Nodes);
                    }
                    catch (Exception ex)
                    {
                        EnvironmentManager.Instance.ExceptionDialog("OnBeforeExpand", ex);
                    }
            }
            // Second pass: camera nodes are searched for radar children, and the first Server node
            // sets up the Configuration API client.
            foreach (TreeNode node in treeViewItems.Nodes)
            {
                var item = node.Tag as Item;

                if (item.FQID.Kind == Kind.Camera)
                    try
                    {
                        // FillRadarNodes calls client.GetItem, so it depends on client having been
                        // set by a Server node met earlier in this loop.
                        FillRadarNodes(item.GetChildren(), treeViewItems.Nodes);
                    }
                    catch (Exception ex)
                    {
                        EnvironmentManager.Instance.ExceptionDialog("OnBeforeExpand", ex);
                    }
                if (item.FQID.Kind == Kind.Folder)
                {
                    Console.WriteLine("VideoOS.Platform.Kind.Folder");
                }
                if (item.FQID.Kind == Kind.Hardware)
                {
                    Console.WriteLine("VideoOS.Platform.Kind.Hardware");
                }
                if (item.FQID.Kind == Kind.Server && client == null)
                {
                    client = new ConfigApiClient
                    {
                        ServerAddress = item.FQID.ServerId.ServerHostname,
                        Serverport = item.FQID.ServerId.Serverport
                    };
                    // The client == null check means only the first Server node creates and
                    // initializes the client; later ones leave it unchanged.
                    client.Initialize();
                }
            }
        }


        private object ApplicationReady(Message message, FQID sender, FQID related)
        {
            return null;
        }

        /// <summary>
        /// Generates the view for the item manager.
        /// </summary>
        /// <returns></returns>
        public override UserControl GenerateDetailUserControl()
        {
            // Discovery runs on every call, rebuilding the tree and possibly creating the client
            // before the control is built with it.
            FindInstalledRadars();
            _userControl = new CameraAssistantConfigUserControl(client);
            return _userControl;
        }

        /// <summary>
        /// Clears the common properties from the view
        /// </summary>
        public override void ClearUserControl()
        {
            _userControl.ClearContent();
        }


        /// <summary>
        /// Populates the view with common properties that are the same for every radar model
        /// </summary>
        /// <param name="item"></param>
        public override void FillUserControl(Item item)
        {
            _userControl.FillContent(item);
        }

        /// <summary>
        /// Releases the properties from the view
        /// </summary>
        public override void ReleaseUserControl()
        {
            // Only the reference is dropped; ClearUserControl and FillUserControl afterwards need
            // a new control from GenerateDetailUserControl.
            _userControl = null;
        }

        /// <summary>
        /// Gets the name of the item in the view
        /// </summary>
        /// <returns></returns>
        public override string GetItemName()
        {
            if (_userControl != null)
                return _userControl.Name;
            // An empty name is returned when no detail control exists.
            return "";
        }

        /// <summary>
        /// Sets the name of the item in the view
        /// </summary>
        /// <param name="name"></param>
        public override void SetItemName(string name)
        {
            if (_userControl != null)
            {
                // Only the control's Name changes; nothing is stored, since
                // ValidateAndSaveUserControl reports success without writing anything.
                _userControl.Name = name;
            }
        }

        /// <summary>
        /// Not used
        /// </summary>
        /// <returns></returns>
        public override bool ValidateAndSaveUserControl()
        {
            return true;
        }

        /// <summary>
        /// Not used
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public override bool IsContextMenuValid(string command)
        {
            // Returning false turns off every context menu command for these items.
            return false;
        }

        /// <summary>
        /// Gets the radar items.
        /// </summary>
        /// <returns></returns>
        public override List<Item> GetItems()
        {
            List<Item> itemList = new List<Item>();

            // Only camera nodes that report children are listed. A node whose ObjectId is already
            // in the list is skipped, so an item reached in both passes of FindInstalledRadars is
            // returned once. Each node is checked against the whole list built so far.
            foreach (TreeNode node in treeViewItems.Nodes)
            {
                var item = node.Tag as Item;
                if (item.FQID.Kind == Kind.Camera)
                {
                    if (item.HasChildren == HasChildren.Yes)
                    {
                        bool found = false;
                        foreach (var listedItem in itemList)
                        {
                            if (listedItem.FQID.ObjectId == item.FQID.ObjectId)
                                found = true;
                        }
                        if (!found)
                            itemList.Add(item);
                        else
                            continue;
                    }
                }
            }
            return itemList;
        }

        private void FillNodes(List<Item> list, TreeNodeCollection treeNodeCollection)
        {
            foreach (Item item in list)
            {
                List<Item> children = item.GetChildren();
                // Items of any other kind are skipped together with their whole subtree.
                if (item.FQID.Kind == Kind.Camera || item.FQID.Kind == Kind.Server)
                {
                    var newNode = new TreeNode(item.Name);
                    newNode.ImageIndex = newNode.SelectedImageIndex = UI.Util.BuiltInItemToImageIndex(item);
                    newNode.Tag = item;

                    // A node is only added when the item reports children; the "..." child
                    // is a placeholder so the node still shows an expand marker.
                    if (item.HasChildren == HasChildren.Yes)
                    {
                        newNode.Nodes.Add("...");
                        treeNodeCollection.Add(newNode);
                    }

                    // The recursion adds descendants to the collection passed in, not under
                    // newNode, which keeps the result flat. It runs even when this item's own node
                    // was not added.
                    FillNodes(item.GetChildren(), treeNodeCollection);
                }
            }
        }

        private void FillRadarNodes(List<Item> list, TreeNodeCollection treeNodeCollection)
        {
            foreach (Item item in list)
            {
                if (item.FQID.Kind == Kind.Camera || item.FQID.Kind == Kind.Server)
                {
                    // A PathNotFound fault from any of the three lookups is swallowed and the item
                    // is skipped. Other exceptions reach the caller's catch, which shows a dialog.
                    try
                    {
                        char[] specsDelimiters = new char[] { '[', ']' };
                        // The camera is looked up in the Configuration API by its ObjectId to
                        // reach its parent hardware.
                        ConfigurationItem cameraSettings = client.GetItem(string.Format("Camera[{0}]", item.FQID.ObjectId.ToString()));
                        // Splitting on the brackets pulls the id out of the parent path: a path
                        // shaped like Hardware[id] splits into Hardware, id and an empty string,
                        // so index 1 is the id.
                        string[] hardwareGuid = cameraSettings.ParentPath.Split(specsDelimiters);
                        ConfigurationItem hardware = client.GetItem(string.Format("Hardware[{0}]", hardwareGuid[1]));

                        ConfigurationItem hardwareDriver = client.GetItem(string.Format("HardwareDriverSettings[{0}]",
                            hardwareGuid[1]));
                        // Only the first child of the driver settings is scanned. A match needs a
                        // DisplayName of exactly "Model name" and a value that contains the target
                        // text in any letter case, because the value is lowercased first.
                        foreach (Property property in hardwareDriver.Children[0].Properties)
                        {
                            if (property.DisplayName == "Model name")
                            {
                                if (property.Value.ToLower().Contains("telvonex d"))
                                {
                                    var newNode = new TreeNode(hardware.DisplayName);
                                    // Overwriting Name on the shared Item object also renames it
                                    // in any node added earlier that holds the same Item.
                                    item.Name = hardware.DisplayName;
                                    newNode.Tag = item;
                                    treeNodeCollection.Add(newNode);
                                }
                            }
                        }
                    }
                    catch (System.ServiceModel.FaultException<ConfigurationFaultException.PathNotFoundExceptionFault> faultEx)
                    {

                    }
                }
            }
        }
    }
}
