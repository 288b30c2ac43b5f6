namespace Telvonex.OptimizerCommon.SystemControl
{
    // Action framework requires a cryptic integer as an identifier for each module.
    // These values can not be typed using the [Flags] attribute. We need plain numbers.
    // (ModuleType module = ModuleType.EventPlugin | ModuleType.AccessControl; is invalid).
    public enum ModuleType
    {
        /// <summary>
        /// These numbers identify modules, so changing one breaks how a module is recognised. Add
        /// new modules with new values only.
        /// </summary>
        Unknown = 0,
        OptimizerClientPlugins = 1,
        BodyWornExtension = 2,
        EventPlugin = 3,
        MetadataProcessor = 4,

        // Names other parts use for the same modules.
        Extension = OptimizerClientPlugins,
        Optimizer = OptimizerClientPlugins,
        OptimizerApp = OptimizerClientPlugins,
        TelvonexBodyWorn = BodyWornExtension,
        Event = EventPlugin,
        EventServer = EventPlugin
    }
}
