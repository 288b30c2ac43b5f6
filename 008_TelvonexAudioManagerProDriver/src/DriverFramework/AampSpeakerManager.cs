/*
 * Streams push-to-talk audio to the audio manager server. CreateSpeakerStream checks that the
 * device has a valid reservation and registers a stream under a new GUID. The first SendFrame
 * starts setting up a server session in the background and returns NotReady. Later calls return
 * NotReady until the session is Ready, and after that each frame is sent synchronously. Destroy
 * removes the stream and deletes its server session. A SpeakerStream's status moves from None to
 * Initializing and then to Ready or Error, and the background setup, SendFrame and Destroy
 * coordinate through that status and through activeSpeakerStreams.
 */
using Telvonex.AudioManagerProDriver.Util;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using VideoOS.Platform.DriverFramework;
using VideoOS.Platform.DriverFramework.Data;
using VideoOS.Platform.DriverFramework.Exceptions;
using VideoOS.Platform.DriverFramework.Managers;

namespace Telvonex.AudioManagerProDriver.DriverFramework
{
	[Localizable(false)]
	internal class AampSpeakerManager : SpeakerManager
	{
		private const string PcmCodec = "PCM";
		private readonly AampDriverContainer aampDriverContainer;
		/// <summary>
		/// Keyed by the GUID returned to the caller; CreateSpeakerStream allows only one entry per
		/// device ID.
		/// </summary>
		private readonly ConcurrentDictionary<Guid, SpeakerStream> activeSpeakerStreams = new ConcurrentDictionary<Guid, SpeakerStream>();
		/// <summary>
		/// Limits tracker reports to the first non-API session setup failure for each manager
		/// instance.
		/// </summary>
		private bool trackedAudioFrameError;

		public AampSpeakerManager(AampDriverContainer aampDriverContainer) : base(aampDriverContainer)
		{
			this.aampDriverContainer = aampDriverContainer;
		}

		public override Guid CreateSpeakerStream(string deviceId)
		{
			try
			{
				// This check runs before the reservation lookup, so a device that already has a
				// stream is rejected even if its reservation is valid.
				if (activeSpeakerStreams.Values.Any(s => s.DeviceId == deviceId))
				{
					Log.Error("Couldn't create a new speaker stream for device " + deviceId + " since it has already an active stream");
					throw new MIPDriverException("Cannot create multiple streams for same speaker.");
				}

				// No server call is made here; the session is created lazily on the first
				// SendFrame.
				var (reservationId, reservation) = GetSpeakerReservation(deviceId);
				var speakerStream = new SpeakerStream(deviceId, reservation);
				var speakerStreamInstance = Guid.NewGuid();
				activeSpeakerStreams.TryAdd(speakerStreamInstance, speakerStream);
				Log.Debug($"Created new speaker stream for device {deviceId}: {speakerStreamInstance}");
				return speakerStreamInstance;
			}
			catch (Exception exception)
			{
				Log.Error("Failed to create speaker stream for device " + deviceId, exception);
				// MIPDriverException marks an expected rejection that is logged but not tracked;
				// every exception is rethrown to the framework.
				if (exception is not MIPDriverException) { Tracker.Instance.TrackError("Create Speaker Stream Error", exception); }
				throw;
			}
		}

		public override SpeakerStreamStatus SendFrame(Guid speakerStreamInstance, AudioHeader audioHeader, byte[] data)
		{
			SpeakerStream speakerStream = new SpeakerStream();

			try
			{
				if (audioHeader is null)
				{
					throw new ArgumentNullException(nameof(audioHeader));
				}

				if (data is null)
				{
					throw new ArgumentNullException(nameof(data));
				}

				if (!activeSpeakerStreams.TryGetValue(speakerStreamInstance, out speakerStream))
				{
					throw new MIPDriverException($"Audio stream {speakerStreamInstance} doesn't exist.");
				}

				// Frames that arrive before the status is Ready are not sent: the caller only
				// receives NotReady. Once the status is Error, each frame throws until the stream
				// is destroyed.
				switch (speakerStream.AampAudioSessionStatus)
				{
					case AampAudioSessionStatus.None:
						// The task is not awaited, so the frame that starts setup is itself
						// dropped.
						InitializeAudioSessionAsync(speakerStream, audioHeader).LogError();
						return SpeakerStreamStatus.NotReady;
					case AampAudioSessionStatus.Initializing:
						return SpeakerStreamStatus.NotReady;
					case AampAudioSessionStatus.Ready:
						speakerStream.AudioStreamingClient!.SendAudioFrameAsync(data, default).ConfigureAwait(false).GetAwaiter().GetResult();
						return SpeakerStreamStatus.Ready;
					case AampAudioSessionStatus.Error:
						throw new MIPDriverException("Initializing AAMP audio session/stream failed");
				}
			}
			catch (Exception exception)
			{
				Log.Error($"Send audio frame error on stream {speakerStreamInstance}. {exception.Message}");
				throw;
			}
			
			// Reached only when the status holds a value that the switch doesn't list.
			return SpeakerStreamStatus.NotReady;
		}

		public override void Destroy(Guid speakerStreamInstance)
		{
			SpeakerStream speakerStream = new SpeakerStream();

			try
			{
				// Removing the stream first means that a setup still running in the background
				// fails its membership check and releases its own resources.
				if (!activeSpeakerStreams.TryRemove(speakerStreamInstance, out speakerStream!))
				{
					Log.Warn($"Couldn't destroy speaker stream {speakerStreamInstance} " + "since it doesn't exist.");
				}
				else
				{
					// A session exists only if CreateAampSessionAsync succeeded, so a stream that
					// never became ready needs no server call.
					if (speakerStream.AampAudioSession != null)
					{
						speakerStream.AudioStreamingClient?.Dispose();
						aampDriverContainer.ConnectionManager
							.GetAampApiService()
							.DeleteAudioSessionAsync(speakerStream.AampAudioSession.Id, default)
							.ConfigureAwait(false).GetAwaiter().GetResult();
						Log.Debug($"Closed AAMP audio session for speaker stream {speakerStreamInstance}");
					}

					Log.Debug($"Closed speaker stream for device {speakerStream.DeviceId}: {speakerStreamInstance}");
				}
			}
			catch (Exception exception)
			{
				Log.Error("Failed to close speaker stream for device " + speakerStream.DeviceId, exception);
				// API failures are logged but not tracked; every exception is rethrown.
				if (exception is not AampApiException) { Tracker.Instance.TrackError("Destroy Speaker Stream Error", exception); }
				throw;
			}
		}

		private async Task InitializeAudioSessionAsync(SpeakerStream speakerStream, AudioHeader audioHeader)
		{
			try
			{
				// This runs synchronously before the first await, so the status is already
				// Initializing when SendFrame returns NotReady for the first frame.
				speakerStream.AampAudioSessionStatus = AampAudioSessionStatus.Initializing;
				speakerStream.AampAudioSession = await CreateAampSessionAsync(audioHeader, speakerStream.SpeakerReservation!);

				Log.Debug("AAMP Audio session created");

				speakerStream.AudioStreamingClient = aampDriverContainer.ConnectionManager
					.GetAampApiService()
					.CreateAudioStreamingClient(speakerStream.AampAudioSession, default);

				await speakerStream.AudioStreamingClient.StartStreamingAsync(default);

				// The stream may have been destroyed while setup was running; release what was created.
				if (!activeSpeakerStreams.Values.Contains(speakerStream))
				{
					CleanUpAudioSessionInitializationError(speakerStream);
					return;
				}

				speakerStream.AampAudioSessionStatus = AampAudioSessionStatus.Ready;
			}
			catch (Exception ex)
			{
				Log.Error("Failed to initialize audio session", ex);
				// Setting Error makes the next SendFrame throw, which surfaces the failure to the
				// caller.
				speakerStream.AampAudioSessionStatus = AampAudioSessionStatus.Error;
				CleanUpAudioSessionInitializationError(speakerStream);

				if (ex is not AampApiException) 
				{
					if (!trackedAudioFrameError) 
					{
						trackedAudioFrameError = true;
						Tracker.Instance.TrackError("Send Audio Frame Error", ex); 
					}
				}
			}
		}

		/// <summary>
		/// Best-effort cleanup: its own errors are only logged, so they cannot escape from the
		/// catch block of InitializeAudioSessionAsync.
		/// </summary>
		private void CleanUpAudioSessionInitializationError(SpeakerStream speakerStream)
		{
			try
			{
				speakerStream.AudioStreamingClient?.Dispose();
				speakerStream.AudioStreamingClient = null;
				if (speakerStream.AampAudioSession != null)
				{
					aampDriverContainer.ConnectionManager
						.GetAampApiService()
						.DeleteAudioSessionAsync(speakerStream.AampAudioSession.Id, default)
						.ConfigureAwait(false).GetAwaiter().GetResult();

					speakerStream.AampAudioSession = null;
				}
			}
			catch (Exception ex)
			{
				Log.Error("Failed to clean-up after initialization failure: " + ex.Message);
			}
		}
		private (Guid reservationId, SpeakerReservation? speakerReservation) GetSpeakerReservation(string deviceId)
		{
			// The device ID is matched against the string form of each Definitions.Speakers entry,
			// and the entry's index becomes the channel; for example, a match on the third entry
			// gives channel 2.
			var deviceChannel = Definitions.Speakers.ToList().FindIndex(s => s.ToString() == deviceId);
			if (deviceChannel == -1)
			{
				throw new MIPDriverException("Could not find speaker with device ID: " + deviceId);
			}

			// When no reservation matches, FirstOrDefault on the dictionary returns a default pair
			// whose key is Guid.Empty and whose value is null, which the next check catches.
			var reservation = aampDriverContainer
				.SpeakerReservations
				.FirstOrDefault(s => s.Value.Channel == deviceChannel);

			if (reservation.Key == Guid.Empty)
			{
				throw new MIPDriverException("No speaker reservation exists for device ID: " + deviceId);
			}

			// Expiry is checked only here, when a stream is created; SendFrame doesn't check it
			// again.
			if (reservation.Value.IsExpired)
			{
				Log.Error("Speaker reservation for " + deviceId + " has already expired");
				throw new MIPDriverException("Speaker reservation expired");
			}

			return (reservation.Key, reservation.Value);
		}

		private async Task<AudioSessionDto> CreateAampSessionAsync(AudioHeader audioHeader, SpeakerReservation reservation)
		{
			// Validating first means an unsupported header throws before any server call. The
			// format mappings below can also throw, and InitializeAudioSessionAsync turns every
			// such throw into the Error status. For example, 16 bits, 2 channels and 48000 Hz give
			// PCM, S16, STEREO and 48000.
			ValidateCodecType(audioHeader);

			var audioSessionParams = new CreateAudioSessionDto(
				"WS",
				"HIGH",
				reservation.AampTargets,
				new CodecDto(
					PcmCodec,
					GetAampSampleFormat(audioHeader.BitsPerSample),
					GetAampChannelLayout(audioHeader.ChannelCount),
					audioHeader.Frequency),
				Definitions.DefaultPushToTalkHoldTimeMs,
				reservation.VisualProfileEnabled,
				reservation.VisualProfileId,
				reservation.CustomText);

			var result = await aampDriverContainer.ConnectionManager
				.GetAampApiService()
				.CreateAudioSessionAsync(audioSessionParams, default);

			return result.Data;
		}

		/// <summary>
		/// Both CodecType (0x01) and CodecSubType (0x00) seem to mean PCM when recording Pro streams.
		/// Pro streams use CodecSubType to distinguish between PCM u-Law (0x01) and PCM A-Law (0x02)
		/// Other values of CodecType and CodecSubType seem to make no sense with Pro.
		/// </summary>
		private void ValidateCodecType(AudioHeader audioHeader)
		{
			if (audioHeader.CodecType != 0x01 || audioHeader.CodecSubtype != 0x00)
			{
				throw new NotSupportedException("Unsupported codec type: " + $"{audioHeader.CodecType}/{audioHeader.CodecSubtype}.");
			}
		}

		/// <summary>
		/// Accepts only 8, 16, 24 or 32 bits per sample; any other value throws.
		/// </summary>
		private string GetAampSampleFormat(int bitsPerSample) => bitsPerSample switch
		{
			8 => "U8",
			16 => "S16",
			24 => "S24",
			32 => "S32",
			_ => throw new NotImplementedException($"{bitsPerSample} bits per sample not supported.")
		};

		/// <summary>
		/// Accepts only one or two channels.
		/// </summary>
		private string GetAampChannelLayout(int channelCount) => channelCount switch
		{
			1 => "MONO",
			2 => "STEREO",
			_ => throw new NotImplementedException($"Channel count: {channelCount} not supported")
		};
	}

	/// <summary>
	/// An immutable reservation. Channel is an index into Definitions.Speakers, and AampTargets
	/// together with the visual profile values are passed unchanged into the session request.
	/// </summary>
	public class SpeakerReservation
	{
		public SpeakerReservation(int channel, DateTime expireTimeUtc, System.Collections.Generic.List<string> aampTargets, VisualProfileEnabledMode? visualProfileEnabled = null, long? visualProfileId = null, string? customText = null)
		{
			this.Channel = channel;
			// The UTC kind is required because IsExpired compares this value with DateTime.UtcNow;
			// a Local or Unspecified time throws.
			if (expireTimeUtc.Kind != DateTimeKind.Utc) throw new ArgumentException("expireTimeUtc must be in UTC.", nameof(expireTimeUtc));
			this.ExpireTimeUtc = expireTimeUtc;
			this.AampTargets = aampTargets;
			this.VisualProfileEnabled = visualProfileEnabled;
			this.VisualProfileId = visualProfileId;
			this.CustomText = customText;
		}

		public int Channel { get; }
		public DateTime ExpireTimeUtc { get; }
		public System.Collections.Generic.List<string> AampTargets { get; }
		public VisualProfileEnabledMode? VisualProfileEnabled { get; }
		public long? VisualProfileId { get; }
		public string? CustomText { get; }
		/// <summary>
		/// The reservation counts as expired from the exact instant ExpireTimeUtc is reached.
		/// </summary>
		public bool IsExpired => DateTime.UtcNow >= ExpireTimeUtc;
	}

	/// <summary>
	/// Mutable per-stream state that is shared between SendFrame, Destroy and the background
	/// session setup.
	/// </summary>
	internal class SpeakerStream
	{
		/// <summary>
		/// Leaves DeviceId and SpeakerReservation null; SendFrame and Destroy use it only as an
		/// initial value before the dictionary lookup.
		/// </summary>
		public SpeakerStream()
		{
		}

		public SpeakerStream(string deviceId, SpeakerReservation? speakerReservation)
		{
			DeviceId = deviceId;
			SpeakerReservation = speakerReservation;
		}

		public string DeviceId { get; }
		public SpeakerReservation? SpeakerReservation { get; }
		/// <summary>
		/// Starts as None, which tells the next SendFrame to begin session setup.
		/// </summary>
		public AampAudioSessionStatus AampAudioSessionStatus { get; set; }
		public AudioSessionDto? AampAudioSession { get; set; }
		public IAudioStreamingClient? AudioStreamingClient { get; set; }
	}
}
