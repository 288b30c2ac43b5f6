/*
 * Base for the feature objects shown in the operator controls. Name, display text, description,
 * status and icon are overridable members, and identity is defined through Id. Equals and
 * GetHashCode both derive from Id, so two wrappers with the same hashed Id are interchangeable in
 * sets and lookups.
 */
using System.Collections.Generic;
using System.Drawing;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Util;
using Telvonex.Osc.Data;

namespace CameraAssistantExtension.OperatorControls.Services
{
    internal class FeatureWrapper
    {
        public virtual bool InLibrary { get; set; }

        public virtual string Name { get; protected set; }

        public virtual string NiceName { get; protected set; }

        public virtual string DisplayName => NiceName;

        /// <summary>
        /// A new empty list is built on each read; subclasses supply the content.
        /// </summary>
        public virtual List<FeatureDescriptionItem> Description => new List<FeatureDescriptionItem>();

        public virtual OscFeatureStatus Status { get; }

        public virtual Image Icon { get; }

        public virtual int Id => HashUtil.GetHashedInt(Name);

        public override bool Equals(object obj)
        {
            return obj is FeatureWrapper other && other?.Id == Id;
        }

        public override int GetHashCode()
        {
            return 2108858624 + Id.GetHashCode();
        }
    }
}
