using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.Hello
{
    /// <summary>
    /// Contains parsed data from an Optimizer Hello messages.
    /// </summary>
    [Localizable(false)]
    internal class HelloMessageData
    {
        public HelloMessageData(ModuleType moduleType, Version moduleVersion, string status = null)
        {
            // The display name is derived from the type, so it doubles as the key in a machine's
            // module list.
            ModuleName = ModuleTypeDescription.AsDisplayString(moduleType);
            KnownModuleType = moduleType;
            ModuleVersion = moduleVersion;
            Status = status;
        }

        /// <summary>
        /// Name of the optimizer module, e.g. Telvonex Camera Assistant.
        /// </summary>
        public string ModuleName { get; }
        public ModuleType KnownModuleType { get; }

        /// <summary>
        /// Version number of the loaded module.
        /// </summary>
        public Version ModuleVersion { get; }

        /// <summary>
        /// Status on the optimizer module, e.g. Activated or Trial.
        /// </summary>
        public string Status { get; }

        public override string ToString()
        {
            return $"Module: {ModuleName} ({ModuleVersion})";
        }
    }
}
