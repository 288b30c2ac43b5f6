/*
 * Base class for rows in ListParamSelectionControl that wraps any object; subclasses define its
 * display text, its stored value and how a stored value is matched back to it.
 */
#region

using System.Windows.Forms;

#endregion

namespace CameraAssistantExtension.ActionManager.UI.Parameters
{
    internal abstract class ParameterListItem
    {
        public abstract string DisplayName { get; }

        public abstract object ParameterValue { get; }

        public object ParameterObject { get; }

        public abstract bool IsMatch(object paramValue);

        protected ParameterListItem(object parameterObject)
        {
            ParameterObject = parameterObject;
        }
    }
}
