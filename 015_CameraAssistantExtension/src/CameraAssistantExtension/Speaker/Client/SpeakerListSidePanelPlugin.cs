/*
 * Builds a Smart Client side panel that lists audio targets. The list passed to the constructor is
 * handed unchanged to the WPF control that GenerateWpfUserControl creates. Init fills the place
 * definitions, and Close disposes that control's view model. Errors while building the control are
 * logged or tracked, and null is returned instead of letting them propagate.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;

using CameraAssistantExtension.Properties;
using CameraAssistantExtension.Speaker.Client.UI;

using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace CameraAssistantExtension.Speaker.Client {
    public class SpeakerListSidePanelPlugin : SidePanelPlugin
    {
        /// <summary>
        /// This fixed identity is what the platform uses to recognise the plugin, so changing it
        /// makes it count as a different plugin.
        /// </summary>
        private static readonly Guid PluginId = new Guid("899fba68-98a4-444b-95d7-a376543a03e3");
        private readonly List<IAudioTarget> audioTargetList;
        private SpeakerSidePanelPluginWpfUserControl speakerSidePanelControl;
        /// <summary>
        /// This stays null until Init runs, so the SidePanelPlaceDefinitions property returns null
        /// before then.
        /// </summary>
        private List<SidePanelPlaceDefinition> sidePanelPlaceDefinitions = null;

        public SpeakerListSidePanelPlugin(List<IAudioTarget> audioTargetList)
        {
            this.audioTargetList = audioTargetList;
        }

        public override Guid Id => PluginId;
        public override String Name => Resources.SpeakerControlTitleTelvonex;

        public override List<SidePanelPlaceDefinition> SidePanelPlaceDefinitions => sidePanelPlaceDefinitions;

        public override void Close()
        {
            // The null-conditional calls let Close run even when no control was generated or its
            // creation threw.
            speakerSidePanelControl?.VM?.Dispose();
        }


        public override SidePanelWpfUserControl GenerateWpfUserControl()
        {
            try
            {
                speakerSidePanelControl = new SpeakerSidePanelPluginWpfUserControl(audioTargetList, null);
                return speakerSidePanelControl;
            }
            catch (Exception ex)
            {
                // Task failures arrive wrapped in an AggregateException. Only its first inner
                // exception is unwrapped, so the type checks below see the underlying cause.
                if (ex is AggregateException ae && ae.InnerException != null)
                {
                    ex = ae.InnerException;
                }
                // A cancelled task returns null without logging anything.
                if (ex is TaskCanceledException)
                {
                    return null;
                }
                else if (ex is MIPException || ex is HttpRequestException || ex is SocketException)
                {
                    Log.Error("Communication or API error when trying to create speaker side panel.", ex);
                    return null;
                }
                else if (!EnvironmentManager.Instance.ApplicationLoggedOn)
                {
                    //Can happen so update this log entry to not send a warning event to Sentry.
                    Log.Error("Can't create audio side-panel when user is not logged in.", ex);
                    return null;
                }

                //Not one of type above, capture exception and send Sentry event.
                Tracker.Instance.TrackException(ex);
                // Every branch of this catch returns null, so no control is produced when creation
                // fails.
                return null;
            }
        }

        public override void Init()
        {
            // This registers the panel in the Playback and Live built-in workspaces, each only in
            // the Normal state.
            sidePanelPlaceDefinitions = new List<SidePanelPlaceDefinition> {
                new SidePanelPlaceDefinition
                {
                    WorkSpaceId = ClientControl.PlaybackBuildInWorkSpaceId,
                    WorkSpaceStates = new List<WorkSpaceState>
                    {
                        WorkSpaceState.Normal
                    }
                },
                new SidePanelPlaceDefinition
                {
                    WorkSpaceId = ClientControl.LiveBuildInWorkSpaceId,
                    WorkSpaceStates = new List<WorkSpaceState>
                    {
                        WorkSpaceState.Normal
                    }
                }
            };
        }
    }

}
