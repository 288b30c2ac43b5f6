/*
 * Maps the supported KnownEndpoint values to the FQID of a server in the current site
 * configuration. EventServer, Mendel and Http all resolve to the first server whose ServerId type
 * is the corporate event server type. No such server gives InvalidOperationException, and any
 * other value gives ArgumentOutOfRangeException.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    /// <summary>
    /// Finds a known end point among the servers of the site configuration.
    /// </summary>
    [Localizable(false)]
    internal class KnownEndPointService : IKnownEndPointService
    {
        public FQID FindFqidForKnownEndPoint(KnownEndpoint knownEndpoint, CancellationToken ct = default)
        {
            switch (knownEndpoint)
            {
                case KnownEndpoint.EventServer:
                case KnownEndpoint.Mendel:
                case KnownEndpoint.Http:
                    // The null-conditional skips servers whose FQID has no ServerId.
                    var eventServer = Configuration.Instance.GetItemsByKind(Kind.Server)
                        .FirstOrDefault(s => s.FQID.ServerId?.ServerType == ServerId.CorporateEventServerType);
                    return eventServer?.FQID ?? throw new InvalidOperationException("The site has no event server");
                default:
                    throw new ArgumentOutOfRangeException(nameof(knownEndpoint), knownEndpoint, "Unknown end point");
            }
        }
    }
}
