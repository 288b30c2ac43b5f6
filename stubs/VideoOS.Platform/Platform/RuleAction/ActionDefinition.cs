// Stand-in for the VMS SDK (VideoOS.*): a rule action a plug-in offers (id, texts, the kinds of items it takes). See the README.
using System;

namespace VideoOS.Platform.RuleAction
{
    public class ActionDefinition
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string SelectionText { get; set; }
        public string DescriptionText { get; set; }
        public ActionElement ActionItemKind { get; set; }
        public ActionElement ActionItemKind2 { get; set; }
    }
}
