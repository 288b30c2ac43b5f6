// Stand-in for the VMS SDK (VideoOS.*): the base of a toolbar button a plug-in adds to work spaces. See the README.
using System;

namespace VideoOS.Platform.Client
{
    public abstract class WorkSpaceToolbarPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }

        public WorkSpaceToolbarPlaceDefinition WorkSpaceToolbarPlaceDefinition { get; } = new WorkSpaceToolbarPlaceDefinition();

        public abstract void Init();
        public abstract void Close();
        public abstract WorkSpaceToolbarPluginInstance GenerateWorkSpaceToolbarPluginInstance();
    }
}
