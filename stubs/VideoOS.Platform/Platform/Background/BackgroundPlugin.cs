// Stand-in for the VMS SDK (VideoOS.*): the base of a plug-in part that runs in the background of the VMS programs it targets. See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Background
{
    public abstract class BackgroundPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract List<EnvironmentType> TargetEnvironments { get; }

        public abstract void Init();
        public abstract void Close();
    }
}
