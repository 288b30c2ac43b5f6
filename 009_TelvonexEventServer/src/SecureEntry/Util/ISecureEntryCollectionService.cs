/*
 * Declares asynchronous fetches of door controllers, doors, systems and card holders, plus one
 * schedule import, each taking an optional cancellation token.
 */
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.EventServer.SecureEntry.Util
{
    internal interface ISecureEntryCollectionService
    {
        Task<IEnumerable<DoorController>> FetchDoorControllersAsync(CancellationToken ct = default);
        Task<IEnumerable<Door>> FetchDoorsAsync(CancellationToken ct = default);
        /// <summary>
        /// The type is fully qualified because its name, System, would otherwise clash with the
        /// System namespace.
        /// </summary>
        Task<IEnumerable<Protocol.Data.Collections.System>> FetchSystemsAsync(CancellationToken ct = default);
        Task<IEnumerable<CardHolder>> FetchCardHoldersAsync(CancellationToken ct = default);
        Task ImportSchedulesAsync(IEnumerable<Schedule> schedules, CancellationToken ct = default);
    }
}
