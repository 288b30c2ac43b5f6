/*
 * Shows one status line for a parameter list, made of an icon and a message, or hides itself when
 * the list has no status yet. Setting Status picks the icon and the message template for that
 * status and fills the template with ListItemTypePlural.
 */
using CameraAssistantExtension.Properties;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;

namespace CameraAssistantExtension.ActionManager.UI.Parameters
{
    internal partial class ParameterListStatusControl : UserControl
    {
        private ParameterListStatus status;
        /// <summary>
        /// Only Error, EmptyList and Loading have entries here and in messages. The setter skips
        /// both lookups for NotInitialized, and it expects every other status it is given to be one
        /// of these three keys.
        /// </summary>
        private readonly Dictionary<ParameterListStatus, System.Drawing.Image> images = new Dictionary<ParameterListStatus, System.Drawing.Image> {
            { ParameterListStatus.Error, Resources.Warning_16x16 },
            { ParameterListStatus.EmptyList, Resources.InfoOutline_16x16 },
            { ParameterListStatus.Loading, Resources.Loader },
        };
        private Dictionary<ParameterListStatus, string> messages = new Dictionary<ParameterListStatus, string> {
            { ParameterListStatus.Error, Resources.ParamListStatusError },
            { ParameterListStatus.EmptyList, Resources.ParamListStatusEmptyList },
            { ParameterListStatus.Loading, Resources.ParamListStatusLoading },
        };

        /// <summary>
        /// This text fills {0} in the message template, but it is read only when Status is set, so
        /// it must be assigned before Status to appear.
        /// </summary>
        public string ListItemTypePlural { get; set; } = string.Empty;

        public ParameterListStatusControl()
        {
            InitializeComponent();
            messageLabel.ForeColor = DraraDex.Grey9;
            // Starting at NotInitialized keeps the control hidden until a real status is set.
            Status = ParameterListStatus.NotInitialized;
        }

        public ParameterListStatus Status
        {
            get { return status; }
            set
            {
                status = value;
                if (status == ParameterListStatus.NotInitialized)
                {
                    Visible = false;
                }
                else
                {
                    Visible = true;
                    messageLabel.Text = string.Format(messages[status], ListItemTypePlural);
                    icon.Image = images[status];
                }

            }
        }
    }
}
