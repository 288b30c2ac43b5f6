/*
 * A named configuration operation that runs synchronously with a cancellation token and progress
 * reports, returning a result tree.
 */
using System;
using System.Threading;

namespace CameraAssistantExtension.SiteDesigner.Services
{
    internal interface ISiteDesignerConfigurationService
    {
        String OperationName { get; }

        IResult Run(CancellationToken ct, IProgress<ConfigurationStatus> progress);
    }
}
