// Stand-in for the VMS SDK (VideoOS.*): the base of a side panel a plug-in adds to the Smart Client. See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Client
{
    public abstract class SidePanelPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public virtual List<SidePanelPlaceDefinition> SidePanelPlaceDefinitions => new List<SidePanelPlaceDefinition>();

        public abstract void Init();
        public abstract void Close();

        public virtual SidePanelUserControl GenerateUserControl()
        {
            return null;
        }

        public virtual SidePanelWpfUserControl GenerateWpfUserControl()
        {
            return null;
        }
    }
}
