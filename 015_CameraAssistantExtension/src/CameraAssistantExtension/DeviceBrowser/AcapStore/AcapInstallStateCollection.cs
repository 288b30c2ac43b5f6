namespace CameraAssistantExtension.DeviceBrowser.AcapStore
{
  using System.Collections.Generic;
  using System.Runtime.Serialization;

  /// <summary>
  /// Collection of AcapInstallStates
  /// </summary>
  [DataContract]
  public class AcapInstallStateCollection
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AcapInstallStateCollection" /> class.
    /// </summary>
    public AcapInstallStateCollection()
    {
      States = new List<AcapInstallState>();
    }

    /// <summary>
    /// Gets or sets the install states.
    /// </summary>
    [DataMember]

    public List<AcapInstallState> States { get; set; }

    /// <summary>
    /// Updates the states with the newStates
    /// </summary>
    /// <param name="newStates">The state data to update by</param>
    /// <returns>
    /// A boolean indicating if the data was updated
    /// </returns>
    public bool UpdateStates(IList<AcapInstallState> newStates)
    {
      bool updated = false;
      int index;

      foreach (AcapInstallState newState in newStates)
      {
        // States are keyed by DeviceSerialNumber; a serial not yet present is appended.
        index = States.FindIndex(s => s.DeviceSerialNumber == newState.DeviceSerialNumber);

        if (index >= 0)
        {
          // Only a strictly newer timestamp can replace a stored state; an equal timestamp is
          // ignored.
          if (newState.Timestamp > States[index].Timestamp)
          {
            // A newer state with the same content leaves the stored entry and its older timestamp
            // untouched, and does not count as an update.
            if (!this.IsStatesEqual(States[index], newState))
            {
              States[index] = CreateNewState(States[index], newState);
              updated = true;
            }
          }
          else
          {
            // Do nothing beacuse the new state is older than the cached version.
            // The new state is probably collected from offline cached data.
          }
        }
        else
        {
          this.States.Add(newState);
          updated = true;
        }
      }

      return updated;
    }

    /// <summary>
    /// Copies the new state and fills an empty Architecture, Firmware or HardwareId from the old
    /// one, so a partial report never wipes known values.
    /// </summary>
    private AcapInstallState CreateNewState(AcapInstallState oldState, AcapInstallState newState)
    {
      newState = new AcapInstallState(newState);

      if (string.IsNullOrEmpty(newState.Architecture))
      {
        newState.Architecture = oldState.Architecture;
      }

      if (string.IsNullOrEmpty(newState.Firmware))
      {
        newState.Firmware = oldState.Firmware;
      }

      if (string.IsNullOrEmpty(newState.HardwareId))
      {
        newState.HardwareId = oldState.HardwareId;
      }

      return newState;
    }

    /// <summary>
    /// Version lists are compared by count and membership, ignoring order. An empty field in the
    /// new state counts as equal, matching how CreateNewState keeps the old value.
    /// </summary>
    private bool IsStatesEqual(AcapInstallState oldState, AcapInstallState newState)
    {
      // Versions
      if (newState.AcapVersionList.Count != oldState.AcapVersionList.Count)
      {
        return false;
      }

      foreach (AcapVersion version in newState.AcapVersionList)
      {
        if (!oldState.AcapVersionList.Exists(v => v.Equals(version)))
        {
          return false;
        }
      }

      // Architecture, Firmware and HardwareId
      if (!string.IsNullOrEmpty(newState.Architecture) &&
        newState.Architecture != oldState.Architecture)
      {
        return false;
      }
      else if (!string.IsNullOrEmpty(newState.Firmware) &&
        newState.Firmware != oldState.Firmware)
      {
        return false;
      }
      else if (!string.IsNullOrEmpty(newState.HardwareId) &&
        newState.HardwareId != oldState.HardwareId)
      {
        return false;
      }

      return true;
    }
  }
}
