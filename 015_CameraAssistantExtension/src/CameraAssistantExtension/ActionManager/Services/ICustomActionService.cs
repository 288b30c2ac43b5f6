/*
 * Defines what the action manager asks for: custom actions, action type definitions and
 * parameters, installed and library features, audio clips, and discovered devices.
 */
using Telvonex.Osc.Data;
using Telvonex.OptimizerCommon.Actions;
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraAssistantExtension.Speaker.Common;
using Telvonex.DeviceBrowser;

namespace CameraAssistantExtension.ActionManager.Services
{
    internal interface ICustomActionService
    {
        List<CustomAction> GetCustomActions();
        ActionTypeDefinition GetActionTypeDefinition(ActionType type);
        /// <summary>
        /// In CustomActionService this returns null when the action type has no parameter type.
        /// </summary>
        IParameter GetParameter(ActionType type);
        Task<List<Feature>> GetInstalledFeaturesAsync(Device device);
        List<Feature> GetLibraryFeatures();
        Task<List<MediaClip>> GetAudioClipsAsync(List<Device> devices);
        Task<List<Device>> FindAllDevicesAsync();
    }
}
