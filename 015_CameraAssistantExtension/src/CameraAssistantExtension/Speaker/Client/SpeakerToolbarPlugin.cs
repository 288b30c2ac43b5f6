using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.Speaker.Client.UI;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace CameraAssistantExtension.Speaker.Client
{
    /// <summary>
    /// Speaker button on the camera tiles of the Live and Playback workspaces. It shows only on a
    /// camera that has audio targets, and opens the speaker popup for them at the cursor.
    /// </summary>
    internal class SpeakerToolbarPlugin : ViewItemToolbarPlugin
    {
        public override Guid Id
        {
            get
            {
                // This Id must stay fixed, because the client uses it to identify the plug-in.
                return new Guid("5E0A1C7D-3B4F-4A26-9D1E-8C2B7F6A9E31");
            }
        }

        [Localizable(false)]
        public override string Name
        {
            get { return "Speaker toolbar button"; }
        }

        public override ToolbarPluginOverflowMode ToolbarPluginOverflowMode
        {
            get { return ToolbarPluginOverflowMode.Never; }
        }

        public override void Init()
        {
            ViewItemToolbarPlaceDefinition.WorkSpaceStates = new List<WorkSpaceState>()
            {
                WorkSpaceState.Normal
            };

            ViewItemToolbarPlaceDefinition.WorkSpaceIds = new List<Guid>()
            {
                ClientControl.LiveBuildInWorkSpaceId,
                ClientControl.PlaybackBuildInWorkSpaceId
            };
        }

        public override void Close()
        {
        }

        public override ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance()
        {
            return new SpeakerToolbarPluginInstance();
        }
    }

    /// <summary>
    /// One per tile. The camera is the tile's "CameraId" property; its audio targets are looked
    /// up once, when the tile is set up.
    /// </summary>
    internal class SpeakerToolbarPluginInstance : ViewItemToolbarPluginInstance
    {
        private FQID cameraFqid;
        private IList<IAudioTarget> audioTargets = new List<IAudioTarget>();

        [Localizable(false)]
        public override void Init(Item viewItemInstance, Item window)
        {
            Title = Resources.SpeakerControlTitleTelvonex;
            Tooltip = Resources.SpeakerControlTitleTelvonex;
            Icon = ImageManipulator.Colorize(Resources.Speaker_16x16,
                ClientControl.Instance.Theme.ThemeType == ThemeType.Dark ? DraraDex.Grey3 : DraraDex.Grey7);

            try
            {
                if (viewItemInstance?.Properties != null
                    && viewItemInstance.Properties.TryGetValue("CameraId", out var cameraId)
                    && Guid.TryParse(cameraId, out var cameraGuid))
                {
                    cameraFqid = Configuration.Instance.GetItem(cameraGuid, Kind.Camera)?.FQID;
                }

                if (cameraFqid != null)
                {
                    audioTargets = AudioTargetClientManager.Instance.GetAudioTargetsForCamera(cameraFqid.ObjectId);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Init Speaker Toolbar Button");
            }

            Visible = audioTargets.Any();
        }

        /// <summary>
        /// Each click opens a popup of its own; it disposes its view model when closed.
        /// </summary>
        public override void Activate()
        {
            try
            {
                var window = new AudioTargetControlWindow(audioTargets, cameraFqid);
                window.Show();
                window.Activate();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Open Speaker Popup");
            }
        }

        public override void Close()
        {
        }
    }
}
