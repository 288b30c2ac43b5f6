using Telvonex.OptimizerCommon.Actions;

using System.Collections.Generic;
using System.Threading.Tasks;

using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.Services
{
    /// <summary>
    /// Presets, their parameters and the features shared by a set of cameras.
    /// </summary>
    internal interface IActionPresetService
    {
        List<ActionPreset> GetActionPresets();

        IParameter GetParameter(ActionType type);

        /// <summary>
        /// Only features installed on every camera in the list are returned.
        /// </summary>
        Task<List<Telvonex.Osc.Data.Feature>> GetInstalledFeaturesAsync(List<FQID> fqidList);
    }
}
