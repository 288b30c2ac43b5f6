/*
 * Contract for an action preset library: list, save and delete presets, and get the latest save
 * date.
 */
using System;
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Actions.Library
{
    public interface IActionPresetLibraryService
    {
        IList<ActionPreset> GetActionPresets();
        void SaveActionPreset(ActionPreset preset);
        void DeleteActionPreset(ActionPreset preset);
        DateTime GetLatestSaveDate();
    }
}
