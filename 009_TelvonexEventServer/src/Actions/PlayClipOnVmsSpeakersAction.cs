/*
 * Plays a named audio clip on one speaker through driver commands. The clip lookups for all
 * speakers are started elsewhere and shared through one list. Each instance awaits the whole list
 * and picks the result keyed by its own speaker. A missing clip is logged and returns false, and
 * so does any driver failure the base class treats as expected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Actions.AudioClip;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Actions;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.DriverCommands;

namespace Telvonex.EventServer.Actions
{
	internal class PlayClipOnVmsSpeakersAction : DriverCommandBaseAction
	{
		private readonly PlayAudioClipParameter parameter;
		private readonly List<Task<KeyValuePair<FQID, AudioClip>>> fetchAudioClipsTasks;
		private readonly IAudioClipApiService audioClipApiService = new AudioClipApiService();

		public PlayClipOnVmsSpeakersAction(FQID actionItem, IParameter parameter, List<Task<KeyValuePair<FQID, AudioClip>>> fetchAudioClipsTasks = null) : base (actionItem)
		{
			this.parameter = parameter as PlayAudioClipParameter;
			this.fetchAudioClipsTasks = fetchAudioClipsTasks;
		}

		public override async Task<bool> ExecuteAsync()
		{
			if (parameter == null)
				throw new Exception("Parameter not set");

			try
			{
				var driver = new DriverCommandSender(ActionItemFqid);

				// Because the whole shared list is awaited, one failed lookup makes this await
				// throw for every speaker's action.
				var targetAudioClipResults = await Task.WhenAll(fetchAudioClipsTasks);
				// When no result has this speaker's key, FirstOrDefault gives a default pair with
				// a null Value, which takes the not-found branch.
				var targetAudioClip = targetAudioClipResults.FirstOrDefault(r => r.Key == ActionItemFqid);

				if (parameter != null && targetAudioClip.Value == null)
				{
					// This would be a common type of error for this action variant
					Log.Error($"Audio clip '{parameter.ClipName}' not found on {GetDeviceName()}");
					return false;
				}

				return await audioClipApiService.ExecutePlayAudioClipAsync(driver, ActionItemFqid, targetAudioClip.Value);
			}
			catch (Exception ex)
			{
				if (!IsExpectedDriverCommandException(ex))
					throw;

				return false;
			}
		}
	}
}
