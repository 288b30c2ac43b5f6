/*
 * Builds one OscAction per camera in the preset's OSC parameter, all sharing that parameter
 * object, and records the feature name and camera count on the tracker.
 */
using Telvonex.OptimizerCommon.Actions;
using VideoOS.Platform;

namespace Telvonex.EventServer.Actions
{
	/// <summary>
	/// Open Supervisory Control action
	/// </summary>
	internal class OscMultiDeviceAction : MultiDeviceAction
	{
		private OscParameter parameter;

		public OscMultiDeviceAction(ActionPreset actionPreset) : base(actionPreset)
		{
			parameter = ActionPreset.Parameter as OscParameter;
			parameter.Cameras.ForEach(fqid => Actions.Add(new OscAction(fqid, parameter)));

			TrackerInstance.SetProperty("FeatureName", parameter.FeatureName);
			TrackerInstance.SetProperty("DeviceCount", parameter.Cameras.Count.ToString());
		}
	}
}
