/*
 * Presents a siren profile as a list entry whose label and stored value are both the profile's
 * Name. Selecting it stores a name rather than the profile object, and IsMatch compares names.
 */
using System;
using Telvonex.OptimizerCommon.Actions.Siren;
using Telvonex.OptimizerCommon.Services.SpeakerManager;

namespace CameraAssistantExtension.ActionManager.UI.Parameters.Siren.Parameters
{
    internal class SirenParameterListItem : ParameterListItem
    {
        public SirenParameterListItem(
            Profile parameterValue)
            : base(parameterValue)
        {
        }

        public override string DisplayName
        {
            get
            {
                return ((Profile)ParameterObject).Name;
            }
        }

        public override object ParameterValue
        {
            get
            {
                return ((Profile)ParameterObject).Name;
            }
        }

        /// <summary>
        /// Only strings match, using string equality, which is case-sensitive. For example, "Alarm"
        /// does not match "alarm", and any non-string value returns false.
        /// </summary>
        public override bool IsMatch(object profileName)
        {
            if (profileName is string profile)
            {
                return ParameterValue.Equals(profile);
            }

            return false;
        }
    }
}
