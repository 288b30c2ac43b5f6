/*
 * Fetches Secure Entry collections and imports schedules through the shared
 * SecureEntryWsClient.Instance. Each public method only names a collection path under "mxp/" and
 * delegates to a generic helper. The helper builds a new GetCollectionService or
 * ImportCollectionService for that one call and passes the cancellation token on.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.EventServer.SecureEntry.Protocol;
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;

namespace Telvonex.EventServer.SecureEntry.Util
{
    internal class SecureEntryCollectionService : ISecureEntryCollectionService
    {
        public async Task<IEnumerable<Protocol.Data.Collections.DoorController>> FetchDoorControllersAsync(CancellationToken ct = default(CancellationToken))
        {
            return await GetCollectionAsync<Protocol.Data.Collections.DoorController>("mxp/doorcontrollers", ct);
        }

        public async Task<IEnumerable<Door>> FetchDoorsAsync(CancellationToken ct = default(CancellationToken))
        {
            return await GetCollectionAsync<Door>("mxp/doors", ct);
        }

        public async Task<IEnumerable<Protocol.Data.Collections.System>> FetchSystemsAsync(CancellationToken ct = default(CancellationToken))
        {
            // Systems are fetched from "mxp/system" and are still returned as a sequence of System
            // items.
            return await GetCollectionAsync<Protocol.Data.Collections.System>("mxp/system", ct);
        }

        public async Task<IEnumerable<CardHolder>> FetchCardHoldersAsync(CancellationToken ct = default(CancellationToken))
        {
            return await GetCollectionAsync<CardHolder>("mxp/cardholders", ct);
        }

        public async Task ImportSchedulesAsync(IEnumerable<Schedule> schedules, CancellationToken ct = default(CancellationToken))
        {
            await ImportCollectionAsync("mxp/schedules", schedules, ct);
        }

        /// <summary>
        /// No service object is cached: each call creates one bound to the singleton client, so
        /// every fetch and import goes through that single client instance.
        /// </summary>
        private async Task<IEnumerable<T>> GetCollectionAsync<T>(string collectionType, CancellationToken ct)
        {
            return await new GetCollectionService<T>(collectionType, SecureEntryWsClient.Instance).GetAsync(ct);
        }

        private async Task ImportCollectionAsync<T>(string collectionType, IEnumerable<T> collection, CancellationToken ct)
        {
            await new ImportCollectionService<T>(collectionType, SecureEntryWsClient.Instance).ImportAsync(collection, ct);
        }
    }
}
