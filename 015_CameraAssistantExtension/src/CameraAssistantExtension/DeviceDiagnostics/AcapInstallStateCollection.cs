/*
 * Keeps a serializable list of ACAP install states, one per device serial number, and merges
 * incoming batches into it. UpdateStates adds devices it has not seen. It replaces a known
 * device's entry only when the incoming state has a later timestamp and IsStatesEqual reports a
 * difference. CreateNewState builds that replacement, keeping old values for blank fields. The
 * return value tells whether anything changed.
 */
using CameraAssistantExtension.DeviceBrowser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CameraAssistantExtension.DeviceDiagnostics
{
    [DataContract]
    public class AcapInstallStateCollection
	{
		public AcapInstallStateCollection()
		{
			States = new List<AcapInstallState>();
		}

		[DataMember]
		public List<AcapInstallState> States { get; set; }

		public bool UpdateStates(IList<AcapInstallState> newStates)
		{
			bool statesHasBeenUpdated = false;
			foreach (AcapInstallState newState in newStates)
			{
				// List contains the state?
				var foundIndex = States.FindIndex(s => s.DeviceSerialNumber == newState.DeviceSerialNumber);
				// If a batch holds two entries for an unknown serial, the first is added and the
				// second is then compared against it.
				if (foundIndex >= 0)
				{
					// Is it newer?
					if (newState.Timestamp > States[foundIndex].Timestamp)
					{
						// different & newer
						if (!IsStatesEqual(States[foundIndex], newState))
						{
							// Equal or older timestamps leave the entry as it is.
							States[foundIndex] = CreateNewState(States[foundIndex], newState);
							statesHasBeenUpdated = true;
						}
					}
				}
				else
				{
					States.Add(newState);
					statesHasBeenUpdated = true;
				}
			}
			return statesHasBeenUpdated;
		}

		private AcapInstallState CreateNewState(AcapInstallState oldState, AcapInstallState newState)
		{
			newState = new AcapInstallState(newState);

			if (string.IsNullOrEmpty(newState.Architecture))
				newState.Architecture = oldState.Architecture;

			if (string.IsNullOrEmpty(newState.Firmware))
				newState.Firmware = oldState.Firmware;

			if (string.IsNullOrEmpty(newState.HardwareId))
				newState.HardwareId = oldState.HardwareId;

			return newState;
		}

		/// <summary>
		/// Blank fields in newState count as unchanged. Version lists match when their counts are
		/// equal and each new version exists in the old list, so new [A,A] matches old [A,B].
		/// </summary>
		private bool IsStatesEqual(AcapInstallState oldState, AcapInstallState newState)
		{
			if (newState.AcapVersionList.Count != oldState.AcapVersionList.Count)
				return false;

			// Assert if there are differences in the AcapVersion(-list)
			foreach (AcapVersion version in newState.AcapVersionList)
			{
				if (!oldState.AcapVersionList.Exists(v => v.Equals(version)))
					return false;
			}

			if (!string.IsNullOrEmpty(newState.Architecture) && newState.Architecture != oldState.Architecture)
				return false;

			if (!string.IsNullOrEmpty(newState.Firmware) && newState.Firmware != oldState.Firmware)
				return false;

			if (!string.IsNullOrEmpty(newState.HardwareId) && newState.HardwareId != oldState.HardwareId)
				return false;

			return true;
		}
	}
}
