using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Actions.AudioClip;
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using VideoOS.Platform;

namespace Telvonex.EventServer.Actions
{
	/// <summary>
	/// Action for playing audio clip from one audio source (such as audio resource) on multiple sources (speakers or target clients).
	/// Used when current audio managment mode is Target Clinet.
	/// Then the original audio clips are selected, but the action need to be applied to target clients that such clips belong to.
	/// Also, there the action has to be modified to match the clients, and the action has to be divided, if there are mathing multiple clients from one audio clip.
	/// </summary>
	internal class PlayClipMultiDeviceAction : MultiDeviceAction
	{
		private readonly PlayAudioClipParameter parameter;
		public PlayClipMultiDeviceAction(ActionPreset actionPreset) : base(actionPreset)
		{
			parameter = ActionPreset.Parameter as PlayAudioClipParameter;

			var service = new CommonAudioConfigurationService() as ICommonAudioConfigurationService;

			// The cached target client mode is refreshed only when it differs from the stored
			// configuration, before the clip's mode is checked against it.
			if (AudioTargetClientManager.Mode != service.AudioManagementMode)
				AudioTargetClientManager.Refresh();

			// A clip saved under a different audio management mode cannot be played. The
			// constructor fails instead of building actions.
			if (parameter.AudioManagementMode != AudioTargetClientManager.Mode)
				throw new InvalidOperationException($"The audio clip's audio management mode '{parameter.AudioManagementMode}' " +
					$"does not match the current mode '{AudioTargetClientManager.Mode}'.");

			// A target id takes precedence over any speakers listed in the same parameter.
			if (!string.IsNullOrEmpty(parameter.AudioTargetId))
			{
				SetupAudioTargetAction();
			}
			else if (parameter.Speakers?.Any() == true)
			{
				SetupVmsSpeakerActions(parameter.Speakers);
			}
			else
			{
				throw new Exception("No speakers selected for action");
			}
		}

		private void SetupAudioTargetAction()
		{
			var audioTarget = AudioTargetClientManager.Instance.GetAllAudioTargets()
				.FirstOrDefault(t => t.Id == parameter.AudioTargetId);

			if (audioTarget == null)
				throw new Exception($"Audio target '{parameter.AudioTargetId}' not found");

			Actions.Add(new PlayClipOnAudioTargetAction(AudioTargetClientManager.Instance, audioTarget, parameter));
		}

		/// <summary>
		/// The clip is looked up by name on each speaker, because its identity can differ from
		/// speaker to speaker.
		/// </summary>
		private void SetupVmsSpeakerActions(List<FQID> speakers)
		{
			// Clip names are unique for each speaker, but they may be different between speakers
			var fetchAudioClipsTasks = speakers.Select(async speaker => await GetAudioClipAsync(speaker));
			// ToList starts every lookup now, once per speaker. All actions then share the same
			// running tasks instead of re-fetching.
			var getAudioClipsTasksList = fetchAudioClipsTasks.ToList();

			// Each action receives every speaker's lookup and picks out its own result by FQID.
			speakers.ForEach(fqid => Actions.Add(new PlayClipOnVmsSpeakersAction(fqid, parameter, getAudioClipsTasksList)));
			TrackerInstance.SetProperty("DeviceCount", speakers.Count.ToString());
			TrackerInstance.SetProperty("ClipName", parameter.ClipName);
		}

		private async Task<KeyValuePair<FQID, AudioClip>> GetAudioClipAsync(FQID speaker)
		{
			var driver = new Telvonex.OptimizerCommon.DriverCommands.DriverCommandSender(speaker);

			var audioClipApiService = new AudioClipApiService() as IAudioClipApiService;

			var audioClip = await audioClipApiService.GetAudioClipByNameAsync(driver, parameter.ClipName);
			return new KeyValuePair<FQID, AudioClip>(speaker, audioClip);
		}

	}
}
