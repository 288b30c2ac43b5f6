/*
 * Contract for fetching the flattened list of features installed on one device, identified by its
 * FQID.
 */
using Telvonex.Osc.Data;

using System.Collections.Generic;
using System.Threading.Tasks;

using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.Services.Private
{
    internal interface IFeatureService
    {
        Task<List<Feature>> GetInstalledFeaturesAsync(FQID deviceFqid);
    }
}
