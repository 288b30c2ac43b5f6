// Stand-in for the VMS SDK (VideoOS.*): hands the VMS the states of access-control elements and tells it of changes. See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public abstract class ACStateManager
    {
        public event EventHandler<IEnumerable<ACState>> StatesChanged;

        public abstract IEnumerable<ACState> GetStates(IEnumerable<string> operationableInstanceIds);

        protected void FireStatesChanged(IEnumerable<ACState> states)
        {
            StatesChanged?.Invoke(this, states);
        }
    }
}
