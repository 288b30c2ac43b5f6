/*
 * Contract for a parameter editor: it exposes the edited parameter, whether input is complete, a
 * generated name, a description and tracking data. It raises events when saving is needed or
 * completeness changes.
 */
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Properties;
using System;
using System.Collections.Generic;

namespace CameraAssistantExtension.ActionManager.UI.Parameters
{
    internal interface IParameterControl
    {
        event EventHandler RequiresSaving;

        event EventHandler IsCompleteChanged;

        IParameter Parameter { get; }

        bool IsComplete { get; }

        string GeneratedName { get; }

        string Description { get; }

        Dictionary<string, string> TrackingProperties { get; }

        Dictionary<string, double> TrackingMetrics { get; }
    }
}
