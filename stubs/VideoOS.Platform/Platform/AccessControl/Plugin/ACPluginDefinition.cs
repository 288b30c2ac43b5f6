// Stand-in for the VMS SDK (VideoOS.*): the start of an access-control plug-in assembly: the Event Server creates it, calls Init and takes its ACPlugins. See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public abstract class ACPluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract string Manufacturer { get; }
        public abstract string VersionString { get; }
        public abstract List<ACPlugin> ACPlugins { get; }
        public abstract void Init();
        public abstract void Close();
    }
}
