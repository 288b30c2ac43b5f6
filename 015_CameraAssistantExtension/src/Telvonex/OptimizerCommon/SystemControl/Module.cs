/*
 * Describes a module by type, version, optional name and optional status. Its display name comes
 * from AsDisplayString, which maps known ModuleType values to resource strings and falls back to
 * the enum identifier. The constructor uses that fallback to detect types without a resource
 * string, so that a caller-supplied name can be shown for them instead.
 */
namespace Telvonex.OptimizerCommon.SystemControl
{
    using System;
    using System.ComponentModel;

    using Telvonex.OptimizerCommon.UI.Util;

    using JetBrains.Annotations;
    using Version = System.Version;

    [Localizable(false)]
    public class Module
    {
        public Module(ModuleType type, [NotNull] Version version, string name = null, string status = null)
        {
            this.Name = type.AsDisplayString();
            // A result equal to the enum name means AsDisplayString took its default branch, and
            // only then does a non-empty name replace it. For example, such a type passed with
            // name "X" gets Name "X", while a type with a resource string keeps that string and
            // ignores name.
            if (this.Name.Equals(type.ToString()) && !string.IsNullOrEmpty(name))
            {
                this.Name = name;
            }

            this.Type = type;
            this.Version = version;
            this.Status = status;
        }

        public string Name { get; }

        public ModuleType Type { get; }

        public Version Version { get; }

        public string Status { get; }

        public override string ToString()
        {
            // Status is appended after a dash only when it is non-empty. For example, version
            // 1.2.0 gives "Name (1.2.0)", or "Name (1.2.0) - Running" when a status is set.
            if (string.IsNullOrEmpty(this.Status))
            {
                return string.Format("{0} ({1})", this.Name, this.Version);
            }

            return string.Format("{0} ({1}) - {2}", this.Name, this.Version, this.Status);
        }
    }

    internal static class ModuleTypeDescription
    {
        public static string AsDisplayString(this ModuleType type)
        {
            switch (type)
            {
                case ModuleType.Unknown:
                    return ResourcesCommon.ModuleTypeUnknownPlugin;
                case ModuleType.OptimizerClientPlugins:
                    return ResourcesCommon.ModuleTypeClientPlugins;
                case ModuleType.BodyWornExtension:
                    return ResourcesCommon.ModuleTypeBodyWornExtension;
                case ModuleType.EventPlugin:
                    return ResourcesCommon.ModuleTypeEventServerPlugin;
                case ModuleType.MetadataProcessor:
                    return ResourcesCommon.ModuleTypeMetadataProcessor;
                default:
                    // Types without a dedicated resource string show their enum identifier,
                    // unlocalized.
                    return type.ToString();
            }
        }
    }
}
