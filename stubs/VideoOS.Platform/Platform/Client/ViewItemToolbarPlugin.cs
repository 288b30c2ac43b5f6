// Stand-in for the VMS SDK (VideoOS.*): the base of a toolbar button a plug-in adds to view items. See the README.
using System;

namespace VideoOS.Platform.Client
{
    public abstract class ViewItemToolbarPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public virtual ToolbarPluginOverflowMode ToolbarPluginOverflowMode => ToolbarPluginOverflowMode.AsNeeded;

        /// <summary>Where the button is shown; the plug-in fills it in Init.</summary>
        public ViewItemToolbarPlaceDefinition ViewItemToolbarPlaceDefinition { get; } = new ViewItemToolbarPlaceDefinition();

        public abstract void Init();
        public abstract void Close();
        public abstract ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance();
    }
}
