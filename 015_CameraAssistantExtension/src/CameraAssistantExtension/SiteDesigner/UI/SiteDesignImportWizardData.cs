/*
 * Carries the state that the import wizard's steps share: the parsed site design, the access code
 * and raw file content, the VMS devices and their pairings with design items, a flag for the
 * import step, and the import outcomes.
 */
using System.Collections.Generic;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.SiteDesigner.Api;

namespace CameraAssistantExtension.SiteDesigner.UI
{
    internal class SiteDesignImportWizardData
    {
        public SdRoot SiteDesign { get; set; }

        public string AccessCode { get; set; }

        public string SiteDesignerFileContent { get; set; }

        public List<Device> VmsDevices { get; set; }

        public List<PairedDevice> PairedDevices { get; set; }

        public bool ImportStepComplete { get; set; }

        public List<IResult> ImportResults { get; set; }
    }
}
