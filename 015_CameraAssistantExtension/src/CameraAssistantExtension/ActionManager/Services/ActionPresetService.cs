/*
 * Serves action presets, parameter objects and shared device features to the action manager.
 * Presets come from a library service, with those of unknown type dropped and the rest ordered by
 * type and then by name. Parameter objects are created by reflection from the type definition's
 * parameter type. Feature lookups query each device in parallel and keep the features that all the
 * devices report.
 */
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Actions.Library;

using CameraAssistantExtension.ActionManager.Services.Private;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.Services
{
    internal class ActionPresetService : IActionPresetService
    {
        private readonly IActionPresetLibraryService libraryService = new ActionPresetLibraryService();
        private readonly IFeatureService featureService = new FeatureService();

        public List<ActionPreset> GetActionPresets()
        {
            return libraryService.GetActionPresets()
                .Where(a => a.ActionType != ActionType.Unknown)
                .OrderBy(a => a.ActionType)
                .ThenBy(a => a.Name)
                .ToList();
        }

        public IParameter GetParameter(ActionType type)
        {
            var definition = ActionTypeDefinitionRepository.GetDefinition(type);

            if (definition.ParameterType != null)
            {
                // Needs a public parameterless constructor on the parameter type; when the
                // definition names no parameter type, null is returned instead.
                return (IParameter)Activator.CreateInstance(definition.ParameterType);
            }

            return null;
        }

        public async Task<List<Telvonex.Osc.Data.Feature>> GetInstalledFeaturesAsync(List<FQID> fqidList)
        {
            if (fqidList == null)
            {
                return new List<Telvonex.Osc.Data.Feature>();
            }

            var taskList = fqidList.Select(fqid => featureService.GetInstalledFeaturesAsync(fqid));
            var taskResults = await Task.WhenAll(taskList);
            // A feature is kept when its name occurs as many times as there are devices: with
            // three devices, a name found on all three is kept and its first instance returned,
            // and one found on two is dropped. An empty device list gives an empty result.
            var intersectedFeatures = taskResults
                .SelectMany(features => features)
                .GroupBy(f => f.Name)
                .Where(g => g.Count() == fqidList.Count)
                .Select(g => g.First())
                .ToList();
            return intersectedFeatures;
        }
    }
}
