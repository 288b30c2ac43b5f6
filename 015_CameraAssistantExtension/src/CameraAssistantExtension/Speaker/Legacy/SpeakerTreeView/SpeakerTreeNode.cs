/*
 * A tree node that carries a speaker's audio group, node type and error state, and turns the error
 * state of speaker nodes into an icon and tooltip. NodeType must be set before ErrorType, because
 * the ErrorType setter reads it only at assignment and nothing refreshes the icon when NodeType
 * changes later.
 */
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;

using CameraAssistantExtension.Properties;
using CameraAssistantExtension.Speaker.Legacy.Forms;

using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace CameraAssistantExtension.Speaker.Legacy.SpeakerTreeView
{
        [Serializable]
        public class SpeakerTreeNode : TreeNode
        {
            private ErrorTypes errorType;

            public SelectedAudioGroup AudioUserControl { get; set; } = null;

            public SpeakerTreeNode(string text) => this.Text = text;

            /// <summary>
            /// Restores only what the TreeNode base reads from info; errorType, AudioGroup,
            /// NodeType and AudioUserControl keep their defaults.
            /// </summary>
            protected SpeakerTreeNode(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }

            public AudioGroup AudioGroup { get; set; }

            public ErrorTypes ErrorType
            {
                get => this.errorType;
                set
                {
                    this.errorType = value;
                    // Only Speaker and SpeakerInZone nodes get an icon and tooltip; other node
                    // types, and error values not listed here, just store the value.
                    if ((this.NodeType == Types.Speaker || this.NodeType == Types.SpeakerInZone) && this.ErrorType == ErrorTypes.Nothing)
                    {
                        this.NodeImageKey = 2;
                        // Uses the node's Name key, not its displayed Text.
                        this.ToolTipText = Name;
                    }
                    else if ((this.NodeType == Types.Speaker || this.NodeType == Types.SpeakerInZone) && this.ErrorType == ErrorTypes.Disconnected)
                    {
                        this.NodeImageKey = 4;
                        this.ToolTipText = Resources.SpeakerNodeDisconnected;
                    }
                    else if ((this.NodeType == Types.Speaker || this.NodeType == Types.SpeakerInZone) && this.ErrorType == ErrorTypes.AccessDenied)
                    {
                        this.NodeImageKey = 6;
                        this.ToolTipText = Resources.SpeakerNodeAccessDenied;
                    }
                    else if ((this.NodeType == Types.Speaker || this.NodeType == Types.SpeakerInZone) && this.ErrorType == ErrorTypes.Error)
                    {
                        this.NodeImageKey = 7;
                        this.ToolTipText = Resources.SpeakerNodeError;
                    }
                }
            }

            public int NodeImageKey
            {
                set
                {
                    // Setting both indexes keeps the same icon whether or not the node is
                    // selected.
                    this.ImageIndex = value;
                    this.SelectedImageIndex = value;
                }
            }

            public Types NodeType { get; set; }
        }
}
