/*
 * Wires up the driver: it installs the connection, configuration and speaker managers and creates
 * the four driver commands, each of which registers itself with the command manager. It also holds
 * the speaker reservations, keyed by GUID, that AampSpeakerManager reads when it opens a stream.
 */
using Telvonex.AudioManagerProDriver.DriverFramework.DriverCommands;
using Telvonex.AudioManagerProDriver.Util;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro;
using System;
using System.Collections.Concurrent;
using VideoOS.Platform.DriverFramework.Exceptions;
using VideoOS.Platform.DriverFramework;
using VideoOS.Platform.DriverFramework.Definitions;
using VideoOS.Platform.DriverFramework.Managers;
using VideoOS.Platform.DriverFramework.Data;

namespace Telvonex.AudioManagerProDriver.DriverFramework
{
	public class AampDriverContainer : VideoOS.Platform.DriverFramework.Container
	{
		public ConcurrentDictionary<Guid, SpeakerReservation> SpeakerReservations { get; } = new ConcurrentDictionary<Guid, SpeakerReservation>();

		public AampDriverContainer(DriverDefinition definition) : base(definition)
		{
			base.ConnectionManager = new AampDriverConnectionManager(this);
			ConfigurationManager = new AampDriverConfigurationManager(this);
			SpeakerManager = new AampSpeakerManager(this);
			// The instances are not stored because each command's constructor registers it with
			// CommandManager.
			new ReservationDriverCommand(this);
			new TriggerAudioClipDriverCommand(this);
			new AampConnectionDriverCommand(this);
			new AampProxyDriverCommand(this);
		}

		/// <summary>
		/// Hides the base property with the derived type, and returns null if the base manager was
		/// replaced with a different type.
		/// </summary>
		public new AampDriverConnectionManager ConnectionManager
			=> base.ConnectionManager as AampDriverConnectionManager;

	}
}
