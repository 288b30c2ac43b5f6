/*
 * Shows one tile per feature state, followed by a button for adding a feature, and turns each
 * tile's enable or disable request into an asynchronous service call. SetFeatures rebuilds the
 * tile panel from a sorted list and wires each tile's EnableFeature and DisableFeature events to
 * ToggleFeatureAsync. ToggleFeatureAsync awaits the service, then either removes the tile or
 * writes the returned state back onto it. The single add-button instance is re-added on every
 * rebuild, forwards its clicks as the AddFeature event, and is disposed with the control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.OperatorControls.Services;

namespace CameraAssistantExtension.OperatorControls.UI
{
    internal class OscFeatureListControl : UserControl
    {
        private FlowLayoutPanel featureTiles;
        private TableLayoutPanel tableLayoutPanel1;
        private IFeatureService featureService = new FeatureService();
        private AddFeatureButton addFeatureButton = new AddFeatureButton();
        private IContainer components = null;

        public OscFeatureListControl()
        {
            InitializeComponent();
            // Exceptions thrown by AddFeature subscribers are reported to the tracker instead of
            // escaping the button's click handler.
            addFeatureButton.ClickButton += (o, e) =>
            {
                try
                {
                    AddFeature?.Invoke(o, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            };
        }

        public event EventHandler AddFeature;

        /// <summary>
        /// Removes the tiles and the add button alike, so SetFeatures must re-add the button
        /// afterwards.
        /// </summary>
        public void ResetUi()
        {
            featureTiles.Controls.Clear();
        }

        public void SetFeatures(List<MultiDeviceFeatureState> featureList)
        {
            ResetUi();
            // The service's sorted list replaces the argument, so tile order follows the service's
            // ordering.
            featureList = featureService.SortFeatures(featureList);
            foreach (var featureState in featureList)
            {
                var featureTile = new OscFeatureListItem(featureState);
                featureTile.EnableFeature += EnableFeature;
                featureTile.DisableFeature += DisableFeature;
                featureTiles.Controls.Add(featureTile);
            }

            // With at least one tile, a flow break after the last tile puts the add button on its
            // own line. With an empty list, the button is the only control and no break is set.
            if (featureList.Any())
                featureTiles.SetFlowBreak(featureTiles.Controls[featureTiles.Controls.Count - 1], true);
            featureTiles.Controls.Add(addFeatureButton);
            featureTiles.Show();
        }

        private void EnableFeature(object sender, EventArgs args)
        {
            // Senders that are not tiles are ignored; the task goes to Track with a name built
            // from the feature so its outcome is reported.
            var item = sender as OscFeatureListItem;
            if (item != null)
                ToggleFeatureAsync(item, true).Track(Tracker.Instance, "Enable feature " + item.MultiDeviceFeatureState.Feature.Name);
        }

        private void DisableFeature(object sender, EventArgs args)
        {
            var item = sender as OscFeatureListItem;
            if (item != null)
                ToggleFeatureAsync(item, false).Track(Tracker.Instance, "Disable feature " + item.MultiDeviceFeatureState.Feature.Name);
        }

        private async Task ToggleFeatureAsync(OscFeatureListItem item, bool enable)
        {
            MultiDeviceFeatureState updatedFeatureState;
            if (enable)
            {
                updatedFeatureState = await featureService.EnableFeatureAsync(item.MultiDeviceFeatureState);
            }
            else
            {
                updatedFeatureState = await featureService.DisableFeatureAsync(item.MultiDeviceFeatureState);
            }

            bool isDeleted = RemoveTileIfFeatureDeleted(updatedFeatureState, item);
            // Only a tile still in the panel gets the new state, and the assignment runs on the
            // tile's thread through InvokeHelper when needed.
            if (!isDeleted) 
            {
                InvokeHelper.InvokeIfRequired(item, () => { item.MultiDeviceFeatureState = updatedFeatureState; });
            }
        }

        private bool RemoveTileIfFeatureDeleted(MultiDeviceFeatureState featureState, OscFeatureListItem item)
        {
            // An orphan that is now disabled counts as deleted and its tile is removed; an orphan
            // still enabled keeps its tile.
            if (featureState.IsOrphan && featureState.Status == OscFeatureStatus.Disabled)
            {
                InvokeHelper.InvokeIfRequired(featureTiles, () => featureTiles.Controls.Remove(item));
                return true;
            }
            return false;
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                // The add button is created by this control rather than held in the designer
                // container, so it is disposed here explicitly.
                addFeatureButton?.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(OscFeatureListControl));
            featureTiles = new FlowLayoutPanel();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // featureTiles
            // 
            resources.ApplyResources(featureTiles, "featureTiles");
            featureTiles.Name = "featureTiles";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(featureTiles, 0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // OscFeatureListControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(tableLayoutPanel1);
            Name = "OscFeatureListControl";
            tableLayoutPanel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
