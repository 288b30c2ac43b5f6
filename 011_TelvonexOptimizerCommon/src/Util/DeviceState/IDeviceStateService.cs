using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util.DeviceState {
    /// <summary>
    /// Represents the operational status of a device.
    /// </summary>
    public enum DeviceStatus {
        /// <summary>
        /// Unknown is a separate value from NotResponding, so a device with no reported status is
        /// not taken to be offline.
        /// </summary>
        OK,
        NotResponding,
        Unknown
    }

    /// <summary>
    /// Provides a service to monitor and retrieve the status of a given <see cref="Device"/>.<br/>
    /// Use GetStates/GetStatesAsync to retrieve the status of given <see cref="Device"/>s.<br/>
    /// To subscribe to state changes, use a subscription with <see cref="DeviceStateChange"/>, or <see cref="ConnectionStatusChange"/>.
    /// </summary>
    /// <remarks>
    /// The status of a device represents its operational state, such as whether it is online, offline, or in an error state.
    /// </remarks>
    public interface IDeviceStateService {
        /// <summary>
        /// Raised per device when its status changes, so handlers get updates without having to
        /// poll GetStates.
        /// </summary>
        event EventHandler<DeviceStateChangeEventArgs> DeviceStateChange;
        /// <summary>
        /// Reports the connection status separately from device status, so a lost connection can be
        /// told apart from a device that stopped responding.
        /// </summary>
        event EventHandler<ConnectionStatusChangeEventArgs> ConnectionStatusChange;

        /// <summary>
        /// Synchronously retrieves the status of the specified devices.
        /// </summary>
        /// <param name="devices">
        /// The <see cref="Device"/>s whose status is to be retrieved.
        /// </param>
        /// <returns>
        /// A <see cref="List{DeviceState}"/> that contains the status information for the specified devices.
        /// </returns>
        List<DeviceState> GetStates(IList<Device> devices);

        /// <summary>
        /// Asynchronously retrieves the status of the specified <see cref="Device"/>s.
        /// </summary>
        /// <param name="devices">
        /// The <see cref="Device"/>s whose status is to be retrieved.
        /// </param>
        /// <param name="ct">
        /// An optional <see cref="CancellationToken"/> that can be used to signal a request for cancellation.
        /// </param>
        /// <returns>
        /// A <see cref="Task{TResult}"/> representing the asynchronous operation, containing the status information for the specified devices.
        /// </returns>
        Task<List<DeviceState>> GetStatesAsync(IList<Device> devices, CancellationToken ct = default);


        /// <summary>
        /// Synchronously retrieves the status of the devices associated with a list of <see cref="FQID"/>s.
        /// </summary>
        /// <param name="fqids">A list of <see cref="FQID"/>s representing the devices whose statuses are to be retrieved.</param>
        /// <returns>A list of <see cref="FqidState"/> objects containing the statuses and <see cref="FQID"/>s of the devices.</returns>
        List<FqidState> GetStatesForFqids(IList<FQID> fqids);

        /// <summary>
        /// Asynchronously retrieves the statuses of devices represented by the specified list of <see cref="FQID"/>s.
        /// </summary>
        /// <param name="fqids">The list of <see cref="FQID"/>s representing the devices whose statuses are to be retrieved.</param>
        /// <param name="ct">An optional <see cref="CancellationToken"/> that can be used to signal a request for cancellation.</param>
        /// <returns>A task that represents the asynchronous operation, containing a list of <see cref="FqidState"/> objects with the statuses of the specified devices.</returns>
        Task<List<FqidState>> GetStatesForFqidsAsync(IList<FQID> fqids, CancellationToken ct = default);
    }
}
