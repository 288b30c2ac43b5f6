/*
 * Formats a feature as JSON text, and turns a JSON body into a parameter list, returning the
 * template through an out parameter.
 */
using Telvonex.OptimizerCommon.Network;
using System.Collections.Generic;
using Telvonex.Osc.Data;
using Telvonex.Osc.Api;

namespace CameraAssistantExtension.OperatorControls.Services
{
    internal interface IJsonService
    {
        string GetFormattedJson(Feature feature);
        List<Parameter> BuildJsonTemplate(string body, out string template);
    }
}
