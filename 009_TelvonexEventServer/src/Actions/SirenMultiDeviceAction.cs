/*
 * Builds one SirenAction per siren in the preset's siren parameter, all sharing that parameter
 * object, and records the profile name and siren count on the tracker.
 */
using Telvonex.OptimizerCommon.Actions;
using VideoOS.Platform;

namespace Telvonex.EventServer.Actions
{
	/// <summary>
	/// Siren and light action
	/// </summary>
	internal class SirenMultiDeviceAction : MultiDeviceAction
	{
		private SirenParameter parameter;

		public SirenMultiDeviceAction(ActionPreset actionPreset) : base(actionPreset)
		{
			parameter = ActionPreset.Parameter as SirenParameter;
			parameter.Sirens.ForEach(fqid => Actions.Add(new SirenAction(fqid, parameter)));

			TrackerInstance.SetProperty("FeatureName", parameter.ProfileName);
			TrackerInstance.SetProperty("DeviceCount", parameter.Sirens.Count.ToString());
		}
	}
}
