// Stand-in for the VMS SDK (VideoOS.*): the current states of one access-control element and the icon they give it. See the README.
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public class ACState
    {
        public ACState(string operationableInstanceId, IEnumerable<string> stateTypes, string iconKey, IEnumerable<ACProperty> properties)
        {
            OperationableInstanceId = operationableInstanceId;
            StateTypes = (stateTypes ?? Enumerable.Empty<string>()).ToList();
            IconKey = iconKey;
            Properties = (properties ?? Enumerable.Empty<ACProperty>()).ToList();
        }

        public string OperationableInstanceId { get; }
        public List<string> StateTypes { get; }
        public string IconKey { get; }
        public List<ACProperty> Properties { get; }
    }
}
