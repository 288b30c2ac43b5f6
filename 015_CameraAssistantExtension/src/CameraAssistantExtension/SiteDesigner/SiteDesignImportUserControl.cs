/*
 * Hosts the site design import wizard inside a panel and logs a page-load event when constructed.
 * Init replaces the wizard that the designer created with a new one and subscribes to its
 * OnCompleted event. Finishing the wizard therefore rebuilds it the same way. Validating asks the
 * wizard to refresh if needed and only logs failures. MarkAsRefreshed lets the owner set the
 * wizard's HasRefreshed flag.
 */
using System.Windows.Forms;
using CameraAssistantExtension.SiteDesigner.UI;
using VideoOS.Platform.Admin;
using Telvonex.LoggerRegistryConfig;
using System.ComponentModel;
using System;

namespace CameraAssistantExtension.SiteDesigner
{
    public partial class SiteDesignImportUserControl : ItemNodeUserControl
    {
        private SiteDesignImportWizardUserControl siteDesignImportWizardUserControl;

        public SiteDesignImportUserControl()
        {
            Tracker.Instance.TrackEvent("Site Designer Import Page Loaded");
            InitializeComponent();
            Init();
        }

        public void MarkAsRefreshed()
        {
            siteDesignImportWizardUserControl.HasRefreshed = true;
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            try
            {
                siteDesignImportWizardUserControl.RefreshIfNeeded();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void Init()
        {
            // InitializeComponent has already set this field, so the check passes when called from
            // the constructor. Each completion re-enters Init and swaps in another wizard.
            if (siteDesignImportWizardUserControl != null)
            {
                siteDesignImportWizardUserControl.OnCompleted -= (o, e) => Init();
                wizardContainer.Controls.Clear();

                siteDesignImportWizardUserControl = new SiteDesignImportWizardUserControl
                {
                    Dock = DockStyle.Fill,
                };
                siteDesignImportWizardUserControl.OnCompleted += (o, e) => Init();

                wizardContainer.Controls.Add(siteDesignImportWizardUserControl);
            }
        }
    }
}
