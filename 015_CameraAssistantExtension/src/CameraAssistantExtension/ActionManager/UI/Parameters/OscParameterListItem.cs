/*
 * Adapts a camera Feature for the parameter list: its NiceName is shown to the user, and its Name
 * string is the value that is stored and matched.
 */
#region

using Telvonex.Osc.Data;
using System;
using System.Windows.Forms;

#endregion

namespace CameraAssistantExtension.ActionManager.UI.Parameters
{
    internal class OscParameterListItem : ParameterListItem
    {
        #region Public methods

        public OscParameterListItem(Feature parameterValue) : base(parameterValue)
        {
        }

        #endregion

        #region Properties

        public override string DisplayName => ((Feature)ParameterObject).NiceName;

        public override object ParameterValue => ((Feature)ParameterObject).Name;

        /// <summary>
        /// Only a string equal to Name matches, so null or non-string values clear every item.
        /// </summary>
        public override bool IsMatch(object featureName) => featureName is string s && ParameterValue.Equals(s);

        #endregion
    }
}
