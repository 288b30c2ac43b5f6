// Stand-in for the VMS SDK (VideoOS.*): the base of a work space (a tab with its own view) a plug-in adds. See the README.
using System;

namespace VideoOS.Platform.Client
{
    public abstract class WorkSpacePlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }

        /// <summary>The work space's view; the plug-in fills it in Init.</summary>
        public ViewAndLayoutItem ViewAndLayoutItem { get; } = new ViewAndLayoutItem();

        public abstract void Init();
        public abstract void Close();
    }
}
