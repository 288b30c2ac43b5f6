/*
 * Defines a toolbar button in the overflow menu of dewarping view items. For each view item it
 * creates an instance that sends a configured message type when clicked. The icon, text and
 * message type are copied into each new instance when it is generated.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace PelreTro.Client
{
    class SetViewItemToolbarPlugin : ViewItemToolbarPlugin
    {
        private static readonly Guid PluginId = new Guid("8A4E43A9-B181-4689-8B4F-BCE331173FEE");

        public VideoDewarpDefinition.MessageType _messageType;
        public System.Drawing.Image _icon;
        public string _text;
        public bool showInPlayback;

        public SetViewItemToolbarPlugin(VideoDewarpDefinition.MessageType messageType, System.Drawing.Image icon, string text, bool showInPlayback = true)
        {
            _messageType = messageType;
            _icon = icon;
            _text = text;
            this.showInPlayback = showInPlayback;
        }

        public override Guid Id
        {
            get { return PluginId; }
        }

        public override string Name
        {
            get { return "Set view item background sample view item toolbar plugin"; }
        }

        public override ToolbarPluginOverflowMode ToolbarPluginOverflowMode
        {
            get { return ToolbarPluginOverflowMode.AlwaysInOverflow; }
        }

        public override void Init()
        {
            // Limits the button to dewarping view items in the Live workspace, plus Playback when
            // showInPlayback is true, and only in the Normal workspace state.
            ViewItemToolbarPlaceDefinition.ViewItemIds = new List<Guid> { VideoDewarpDefinition.VideoDewarpingViewItemPlugin };

            List<Guid> workspaceIds = new List<Guid> { ClientControl.LiveBuildInWorkSpaceId };

            if (showInPlayback)
                workspaceIds.Add(ClientControl.PlaybackBuildInWorkSpaceId);

            ViewItemToolbarPlaceDefinition.WorkSpaceIds = workspaceIds;
            ViewItemToolbarPlaceDefinition.WorkSpaceStates = new List<WorkSpaceState> { WorkSpaceState.Normal };
        }

        public override void Close()
        {
        }

        public override ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance()
        {
            // Instances take the current field values, so later changes to these public fields
            // affect only instances created afterwards.
            return new SetViewItemToolbarPluginInstance(_messageType, _icon, _text);
        }
    }
}
