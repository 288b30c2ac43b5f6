/*
 * Asynchronously imports a given collection of T in one call, with cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
	internal interface IImportCollectionService<T>
	{
		Task ImportAsync(IEnumerable<T> collection, CancellationToken ct);
	}
}
