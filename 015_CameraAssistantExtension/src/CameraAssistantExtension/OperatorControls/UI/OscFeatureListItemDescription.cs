/*
 * Renders one description entry as a name label and a text label, and falls back to an italic
 * placeholder when the entry or its text is missing.
 */
using System.ComponentModel;
using System.Windows.Forms;
using CameraAssistantExtension.OperatorControls.Services;
using Props = CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.OperatorControls.UI
{
    /// <summary>
    /// Represents an item in a OscFeatureListItem's description collection
    /// </summary>
    internal partial class OscFeatureListItemDescription : UserControl
    {
        public OscFeatureListItemDescription(FeatureDescriptionItem description = null)
        {
            InitializeComponent();
            
            // The name is shown as "- Name: " only when present; otherwise the label keeps its
            // designer text.
            if (!string.IsNullOrEmpty(description?.Name))
            {
                nameLabel.Text = $"- {description.Name}: ";
            }

            if (!string.IsNullOrEmpty(description?.Description))
            {
                descriptionLabel.Text = description.Description;
                // The tooltip repeats the full text, since the label shortens long text with an
                // ellipsis.
                toolTip.SetToolTip(descriptionLabel, description.Description);
            }
            else
            {
                descriptionLabel.Text = Props.Resources.NoDescription;
                descriptionLabel.Font = new System.Drawing.Font(descriptionLabel.Font, System.Drawing.FontStyle.Italic);
            }
        }
    }
}
