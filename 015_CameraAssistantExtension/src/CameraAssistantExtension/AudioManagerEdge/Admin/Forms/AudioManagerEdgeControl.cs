/*
 * Joins the audio site tree on the left of a split view with an embedded web browser on the right.
 * Selecting a tree node loads the matching page of the audio device's own web interface. The
 * page's host and subpath depend on the node type. Credentials come from the matching entry in the
 * tree control's DeviceList. The browser cache is kept in a folder for each XProtect user, built
 * from the login type and account name.
 */
#region Usings

using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Util;
using Telvonex.WebBrowser.Client;
using CameraAssistantExtension.AudioManagerEdge.Admin.AudioTreeView;
using System;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform.Login;

#endregion Usings

namespace CameraAssistantExtension.AudioManagerEdge.Admin.Forms
{
    #region Public Class

    /// <summary>
    /// Control showing the audio site tree next to
    /// a web view of the selected item.
    /// </summary>
    public class AudioManagerEdgeControl : UserControl
    {
        #region Constructor

        /// <summary>
        /// Creates the control with the audio site tree
        /// and the web view.
        /// </summary>
        public AudioManagerEdgeControl()
        {
            InitializeComponent();

            // The tree control starts loading inside InitializeComponent, so the handler must be
            // attached before its first automatic selection reaches it.
            SubscribeToNodeSelection();

            // For example, a basic user "op1" gets the cache folder ApplicationDataPath +
            // "WebView\basic\op1". If no account name is available, GetXProtectUserId throws and
            // the control is not created.
            string cachePath = Definitions.ApplicationDataPath + @"WebView\" + GetXProtectUserId();
            OpenWebView(cachePath);
        }

        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Subscribes to node selection
        /// in the audio site tree.
        /// </summary>
        private void SubscribeToNodeSelection()
        {
            audioEdgeTreeViewControl.OnNodeSelected += AudioEdgeTreeView_AfterSelect;
        }

        private void OpenWebView(string cachePath)
        {
            // CreateWebView sets the webBrowserControl field, which must happen before it is added
            // to Panel2. Its return value is not used here.
            CreateWebView(cachePath);
            splitContainer1.Panel2.Controls.Add(webBrowserControl);
        }

        private void LoadPage(string ip, string subPath = "")
        {
            // Matches by Host. If no device matches, or DeviceList is still null and the lookup
            // throws, no page is loaded.
            var device = audioEdgeTreeViewControl.DeviceList.FirstOrDefault(d => d.Host == ip);
            if (device != null)
            {
                webBrowserControl.SetCredentials(new Telvonex.WebBrowser.Credentials(device.UserName, device.Password, device.Host));
                // The URL is the host, then "/", then the subpath. With the default empty subpath,
                // host H gives "H/".
                webBrowserControl.LoadPage(device.Host + "/" + subPath);
            }
        }

        private WebBrowserControl CreateWebView(string cachePath)
        {
            // The engine is initialised with the cache path before the browser instance is
            // created.
            WebBrowserEngine.Init(cachePath);
            webBrowserControl = WebBrowserEngine.CreateNew();
            webBrowserControl.Dock = DockStyle.Fill;

            return webBrowserControl;
        }

        #endregion Private Methods

        #region TreeView Events

        private void AudioEdgeTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                var selectedNode = e.Node as AudioEdgeTreeNode;
                var parentNode = selectedNode?.Parent as AudioEdgeTreeNode;                
                // A node must have an AudioEdgeTreeNode parent, so the root node never loads a
                // page.
                if (selectedNode != null && parentNode != null)
                {
                    switch (selectedNode.Type)
                    {
                        case NodeType.Site:
                            // Site nodes load the leader's start page, while device nodes load the
                            // speaker's own address.
                            LoadPage(selectedNode.Site.LeaderAddress);
                            break;
                        case NodeType.Device:
                            LoadPage(selectedNode.Device.Status.IpAddress);
                            break;
                        case NodeType.PagingZone:
                            LoadPage(selectedNode.Zone.Site.LeaderAddress, $@"audio-manager/paging-zones/{selectedNode.Zone.Id}");
                            break;
                        case NodeType.PhysicalZone:
                            LoadPage(selectedNode.Zone.Site.LeaderAddress, $@"audio-manager/zones/{selectedNode.Zone.Id}");
                            break;
                        case NodeType.PagingZones:
                            // Folder nodes have no site of their own; their parent is the site
                            // node, so its leader address is used.
                            LoadPage(parentNode.Site.LeaderAddress, $@"audio-manager/paging-zones");
                            break;
                        case NodeType.PhysicalZones:
                            LoadPage(parentNode.Site.LeaderAddress, $@"audio-manager/zones");
                            break;
                        case NodeType.UnassignedDevices:
                            LoadPage(parentNode.Site.LeaderAddress, $@"audio-manager/zones/unassigned");
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // This also catches a failed lookup in LoadPage, such as one made before the
                // device list has loaded.
                Tracker.Instance.TrackException(ex);
            }
        }
        #endregion TreeView Events

        #region Disposing and Init

        /// <summary>
        /// This method resolve the xproctect usernames.
        /// </summary>
        private string GetXProtectUserId()
        {
            string username = LoginSettingsCache.LoginSettings?.FirstOrDefault()?.UserInformation?.AccountName;
            bool? isBasicUser = LoginSettingsCache.LoginSettings?.FirstOrDefault()?.IsBasicUser;

            if (username != null)
            {
                // A missing IsBasicUser value is treated as a Windows user.
                return isBasicUser.HasValue && isBasicUser.Value ? "basic\\" + username : "windows\\" + username;
            }
            else
            {
                throw new Exception("Could not get username");
            }
        }

        /// <summary>
        /// Called by the .NET Framework library.
        /// Disposes the control.
        /// </summary>
        /// <param name="disposing">
        /// True to release the managed resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The browser sits in Panel2, so the base dispose releases it along with the other
            // child controls.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called by the Visual Designer.
        /// Configures the control.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.audioEdgeTreeViewControl = new AudioEdgeTreeViewControl();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.splitContainer1, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(996, 644);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(3, 33);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.audioEdgeTreeViewControl);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Margin = new System.Windows.Forms.Padding(3);
            this.splitContainer1.Size = new System.Drawing.Size(990, 608);
            this.splitContainer1.SplitterDistance = 254;
            this.splitContainer1.TabIndex = 0;
            // 
            // audioEdgeTreeViewControl
            // 
            this.audioEdgeTreeViewControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.audioEdgeTreeViewControl.Location = new System.Drawing.Point(-3, -3);
            this.audioEdgeTreeViewControl.Margin = new System.Windows.Forms.Padding(0);
            this.audioEdgeTreeViewControl.Name = "audioEdgeTreeViewControl";
            this.audioEdgeTreeViewControl.Size = new System.Drawing.Size(260, 614);
            this.audioEdgeTreeViewControl.TabIndex = 0;
            // 
            // AudioManagerEdgeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "AudioManagerEdgeControl";
            this.Size = new System.Drawing.Size(996, 644);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private SplitContainer splitContainer1;
        /// <summary>
        /// Not created by the designer code; CreateWebView assigns it in the constructor.
        /// </summary>
        private WebBrowserControl webBrowserControl;
        private AudioEdgeTreeViewControl audioEdgeTreeViewControl;
        private System.ComponentModel.IContainer components = null;

        #endregion Disposing and Init
    }

    #endregion Public Class
}
