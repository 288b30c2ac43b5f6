/*
 * String values for the envelope type field, grouped into streaming get, streaming import,
 * commands, an auth token request, and batches of events, door states and audit logs.
 */
using System.ComponentModel;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    [Localizable(false)]
    internal class SecureEntryWsMessageTypes
    {
        public const string CreateAcApiAuthToken = "createAcApiAuthTokenRequest";
        /// <summary>
        /// A streaming get runs beginRequest, beginResponse, then resources messages each answered
        /// with resourcesAck, and finishes with end.
        /// </summary>
        public const string CollectionGetBeginRequest = "collection.streamingGet.beginRequest";
        public const string CollectionGetBeginResponse = "collection.streamingGet.beginResponse";
        public const string CollectionGetResourcesResponse = "collection.streamingGet.resources";
        public const string CollectionGetResourcesAck = "collection.streamingGet.resourcesAck";
        public const string CollectionGetEndResponse = "collection.streamingGet.end";
        /// <summary>
        /// Import uses the same begin and resources pattern, with a separate end request answered
        /// by an end response.
        /// </summary>
        public const string CollectionImportBeginRequest = "collection.streamingImport.beginRequest";
        public const string CollectionImportBeginResponse = "collection.streamingImport.beginResponse";
        public const string CollectionImportResources = "collection.streamingImport.resources";
        public const string CollectionImportResourcesAck = "collection.streamingImport.resourcesAck";
        public const string CollectionImportEndRequest = "collection.streamingImport.endRequest";
        public const string CollectionImportEndResponse = "collection.streamingImport.endResponse";
        public const string CommandsRequest = "commandRequest";
        /// <summary>
        /// Each batch type has a matching ack type, e.g. auditBatch and auditBatchAck.
        /// </summary>
        public const string EventBatchMessage = "eventBatch";
        public const string DoorStateEventBatchMessage = "doorState";
        public const string AuditLogsBatchMessage = "auditBatch";
        public const string EventBatchAckMessage = "eventBatchAck";
        public const string StateBatchAckMessage = "stateAck";
        public const string AuditLogsBatchAckMessage = "auditBatchAck";
    }
}
