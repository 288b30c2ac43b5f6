// Stand-in for the VMS SDK (VideoOS.*): the base of a plug-in's definition: what the VMS programs load,
// Init and Close, and the parts it registers (nodes, view items, panels, toolbars, actions ...). See the README.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;
using VideoOS.Platform.License;
using VideoOS.Platform.RuleAction;
using VideoOS.Platform.Search;

namespace VideoOS.Platform
{
    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public virtual string Manufacturer => string.Empty;
        public virtual string VersionString => "1.0.0.0";
        public virtual Image Icon => null;

        /// <summary>The Management Client node several plug-ins of one maker share.</summary>
        public virtual Guid SharedNodeId => Guid.Empty;
        public virtual string SharedNodeName => string.Empty;
        public virtual AdminPlacementHint AdminPlacementHint => AdminPlacementHint.Default;
        public virtual bool IncludeInExport => false;
        public virtual bool UserControlFillEntirePanel => false;

        public virtual List<string> PluginDefinedMessageIds => new List<string>();
        public virtual Collection<LicenseInformation> PluginLicenseRequest => new Collection<LicenseInformation>();
        private List<SecurityAction> securityActions = new List<SecurityAction>();

        /// <summary>The permissions the plug-in offers to roles.</summary>
        public virtual List<SecurityAction> SecurityActions
        {
            get => securityActions;
            set => securityActions = value;
        }

        public virtual List<ItemNode> ItemNodes => new List<ItemNode>();
        public virtual List<ViewItemPlugin> ViewItemPlugins => new List<ViewItemPlugin>();
        public virtual List<ViewItemToolbarPlugin> ViewItemToolbarPlugins => new List<ViewItemToolbarPlugin>();
        public virtual List<SidePanelPlugin> SidePanelPlugins => new List<SidePanelPlugin>();
        public virtual List<WorkSpacePlugin> WorkSpacePlugins => new List<WorkSpacePlugin>();
        public virtual List<WorkSpaceToolbarPlugin> WorkSpaceToolbarPlugins => new List<WorkSpaceToolbarPlugin>();
        public virtual Collection<SettingsPanelPlugin> SettingsPanelPlugins => new Collection<SettingsPanelPlugin>();
        public virtual List<BackgroundPlugin> BackgroundPlugins => new List<BackgroundPlugin>();
        public virtual ActionManager ActionManager => null;
        public virtual List<SearchAgentPlugin> SearchAgentPlugins => new List<SearchAgentPlugin>();
        public virtual List<SearchToolbarPlugin> SearchToolbarPlugins => new List<SearchToolbarPlugin>();
        public virtual List<SearchUserControlsPlugin> SearchUserControlsPlugins => new List<SearchUserControlsPlugin>();

        public abstract void Init();
        public abstract void Close();

        /// <summary>The plug-in's own page in the Management Client's options (null: none).</summary>
        public virtual System.Windows.Forms.UserControl GenerateUserControl()
        {
            return null;
        }

        public virtual ExportManager GenerateExportManager(ExportParameters exportParameters)
        {
            return null;
        }

        public virtual System.Windows.Controls.UserControl GenerateAlarmPreviewWpfUserControl(object alarmOrBaseEvent)
        {
            return null;
        }
    }
}
