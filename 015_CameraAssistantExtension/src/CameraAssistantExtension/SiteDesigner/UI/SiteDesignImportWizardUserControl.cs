using Telvonex.OptimizerCommon.UI.Controls.Wizard;
using System;
using System.Collections.Generic;

namespace CameraAssistantExtension.SiteDesigner.UI
{
    /// <summary>
    /// The Site Designer import wizard: 1 import method (access code or file), 2 project overview,
    /// 3 device pairing, 4 apply the design on the VMS, 5 results. The steps share one
    /// SiteDesignImportWizardData.
    /// </summary>
    internal class SiteDesignImportWizardUserControl : WizardFormBase
    {
        private readonly SiteDesignImportWizardData sharedData = new SiteDesignImportWizardData();

        public SiteDesignImportWizardUserControl()
        {
            var step1 = new SiteDesignImportWizardStep1(sharedData);
            // The link to the last results jumps straight to the results page.
            step1.ShowLastResultsRequested += (o, e) => GoToStep(typeof(SiteDesignImportWizardStep5));
            Init(new List<WizardStep>
            {
                step1,
                new SiteDesignImportWizardStep2(sharedData),
                new SiteDesignImportWizardStep3(sharedData),
                new SiteDesignImportWizardStep4(sharedData),
                new SiteDesignImportWizardStep5(sharedData),
            });
        }

        /// <summary>
        /// Set when the node was opened again while this wizard was shown.
        /// </summary>
        public bool HasRefreshed { get; set; }

        /// <summary>
        /// After the node was opened again, the wizard starts over at the first step.
        /// </summary>
        public void RefreshIfNeeded()
        {
            if (HasRefreshed)
            {
                HasRefreshed = false;
                GoToStep(typeof(SiteDesignImportWizardStep1));
            }
        }
    }
}
