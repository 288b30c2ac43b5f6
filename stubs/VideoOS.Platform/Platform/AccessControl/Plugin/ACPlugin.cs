// Stand-in for the VMS SDK (VideoOS.*): an access-control plug-in: the kind of system it connects to; the VMS makes one ACSystem per configured server. See the README.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public abstract class ACPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract Image Icon { get; }
        public abstract Version Version { get; }
        public abstract string VersionText { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract ACSystem GenerateAccessControlSystem();
        public abstract IEnumerable<ACCategoryInfo> GetCategories();
        public abstract IEnumerable<ACIconInfo> GetIcons();
        public abstract IEnumerable<ACPropertyDefinition> GetPropertyDefinitions();
        public abstract ACPropertyValidationResult ValidateProperties(IEnumerable<ACProperty> properties);
    }
}
