/*
 * Asynchronously fetches a whole collection of T, with cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
	internal interface IGetCollectionService<T>
	{
		Task<IEnumerable<T>> GetAsync(CancellationToken ct);
	}
}
