// Stand-in for the VMS SDK (VideoOS.*): the items a rule action works on: their kind and how the rule editor names them. See the README.
using System;

namespace VideoOS.Platform.RuleAction
{
    public class ActionElement
    {
        public Guid Kind { get; set; }
        public string DefaultText { get; set; }
        public string DefaultTextMultiple { get; set; }
    }
}
