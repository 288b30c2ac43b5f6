/*
 * Shows the import results as an expandable tree in a hosted WPF control. On activation it takes
 * the results handed over by the previous step and caches them to a CSV file. When no results were
 * handed over, it rebuilds them from that cached file instead. It then gathers the warnings found
 * below the top-level results into one extra warnings node placed first. Finally it wraps each
 * top-level result in a ResultViewModel and expands the last one.
 */
using Telvonex.OptimizerCommon.UI.Controls.Wizard;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.SiteDesigner.UI.Step5;
using CameraAssistantExtension.SiteDesigner.UI.Step5.ResultReport;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
namespace CameraAssistantExtension.SiteDesigner.UI
{
    internal class SiteDesignImportWizardStep5 : WizardStep
    {
        private readonly SiteDesignImportWizardData sharedData;
        private TableLayoutPanel containerPanel;
        private TableLayoutPanel mainLayoutPanel;
        private ElementHost elementHost1;
        private ImportResults importResultsWpfControl;
        private IContainer components = null;

        public SiteDesignImportWizardStep5(SiteDesignImportWizardData data)
        {
            InitializeComponent();
            sharedData = data;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            IsValid = true;
            // Clearing the flag stops the apply step from restarting its setup if the user goes
            // back to it.
            sharedData.ImportStepComplete = false;
            // Cleared first because the same control is refilled on every activation.
            importResultsWpfControl.ViewModel.Results.Clear();

            List<IResult> results;
            Result warningResult;

            // With nothing handed over, the last cached report is read instead, and the project
            // name is not updated.
            if (sharedData.ImportResults == null)
            {
                var reportData = File.ReadAllText(SiteDesignerDefinitions.LastReportCacheLocation);
                results = new ManageResultCollection().Read(reportData).ToList();
            }
            else
            {
                importResultsWpfControl.ViewModel.ProjectName = sharedData.SiteDesign.Settings.Name;
                results = sharedData.ImportResults.ToList();
                ExportResultsToCache();
            }

            // Collects copies of the warnings whose titles carry their parent path, so they can be
            // seen without expanding each branch.
            warningResult = new Result(Resources.SdResultWarnings, ResultType.Warning, null, null);

            foreach (Result r in results)
            {
                GetWarningsFromResult(r, true).ForEach(warningResult.Children.Add);
            }
            // Only added when at least one warning exists, and inserted at index 0 so it sits at
            // the top of the tree.
            if (warningResult.Children.Any())
            {
                results.Insert(0, warningResult);
            }
            foreach (var result in results)
            {
                // The configuration result gets a grey settings icon; every other node gets the
                // icon ResultViewModel picks from its worst descendant type.
                var vm = result.Title == Resources.SdResultConfiguration ?
                    new ResultViewModel(result, null, Resources.Settings_48x48.Colorize(DraraDex.Grey7)) :
                    new ResultViewModel(result, null);
                importResultsWpfControl.ViewModel.Results.Add(vm);
            }

            if (importResultsWpfControl.ViewModel.Results.Any())
            {
                // Expanding the last node makes ResultViewModel load its children through lazy
                // loading.
                importResultsWpfControl.ViewModel.Results.Last().IsExpanded = true;
            }
            importResultsWpfControl.MainContent.IsEnabled = true;
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            importResultsWpfControl.MainContent.IsEnabled = false;
        }

        /// <summary>
        /// Writes the handed-over results as CSV to the cache file that activation reads when
        /// nothing is handed over. If writing fails, the error is tracked and the file is deleted
        /// so a later activation does not read an earlier report; a failing delete is ignored.
        /// </summary>
        private void ExportResultsToCache()
        {
            try
            {
                var resultsCsv = new ManageResultCollection().Write(sharedData.ImportResults);
                File.WriteAllText(SiteDesignerDefinitions.LastReportCacheLocation, resultsCsv, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Write Site Designer Import Results To Cache Failed", ex);
                try
                {
                    File.Delete(SiteDesignerDefinitions.LastReportCacheLocation);
                }
                catch { /* Ignore */ }
            }
        }

        [Localizable(false)]
        private List<IResult> GetWarningsFromResult(IResult result, bool includeParentNodeTitle)
        {
            var warnings = new List<IResult>();
            foreach (var r in result.Children)
            {
                if (r.Type == ResultType.Warning)
                {
                    warnings.Add(r);
                }
                warnings.AddRange(GetWarningsFromResult(r, includeParentNodeTitle));
            }
            if (includeParentNodeTitle)
            {
                var returnResults = new List<IResult>();
                foreach (var r in warnings)
                {
                    returnResults.Add(new Result($"{result.Title} -> {r.Title}", r.Type, r.Description, r.UserData));
                }
                return returnResults;
            }
            else
            {
                return warnings;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.containerPanel = new TableLayoutPanel();
            this.mainLayoutPanel = new TableLayoutPanel();
            this.elementHost1 = new ElementHost();
            this.importResultsWpfControl = new ImportResults();
            this.containerPanel.SuspendLayout();
            this.mainLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // containerPanel
            // 
            this.containerPanel.ColumnCount = 1;
            this.containerPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.containerPanel.Controls.Add(this.mainLayoutPanel, 0, 0);
            this.containerPanel.Dock = DockStyle.Fill;
            this.containerPanel.Location = new Point(0, 0);
            this.containerPanel.Name = "containerPanel";
            this.containerPanel.RowCount = 1;
            this.containerPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.containerPanel.Size = new Size(973, 652);
            this.containerPanel.TabIndex = 0;
            // 
            // mainLayoutPanel
            // 
            this.mainLayoutPanel.ColumnCount = 1;
            this.mainLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.mainLayoutPanel.Controls.Add(this.elementHost1, 0, 0);
            this.mainLayoutPanel.Dock = DockStyle.Fill;
            this.mainLayoutPanel.Location = new Point(3, 3);
            this.mainLayoutPanel.Name = "mainLayoutPanel";
            this.mainLayoutPanel.RowCount = 1;
            this.mainLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.mainLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.mainLayoutPanel.Size = new Size(967, 646);
            this.mainLayoutPanel.TabIndex = 0;
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = DockStyle.Fill;
            this.elementHost1.Location = new Point(0, 0);
            this.elementHost1.Margin = new Padding(0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new Size(967, 646);
            this.elementHost1.TabIndex = 2;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.importResultsWpfControl;
            // 
            // SiteDesignImportWizardStep5
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.containerPanel);
            this.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SiteDesignImportWizardStep5";
            this.Size = new Size(973, 652);
            this.containerPanel.ResumeLayout(false);
            this.mainLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
