// ReSharper disable once CheckNamespace

using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Util
{
    /// <summary>
    /// Implements ISecureEntryConstantsService without any data: each method returns a new empty
    /// list, so callers get the same shapes as from the file-backed service without touching the
    /// data folder.
    /// </summary>
    internal class NullSecureEntryConstantsService : ISecureEntryConstantsService
    {
        public List<AuditDefinition> GetAllAuditDefinitions()
        {
            return new List<AuditDefinition>();
        }

        public List<Command> GetAllCommandTypes()
        {
            return new List<Command>();
        }

        public List<EventCategory> GetAllEventCategories()
        {
            return new List<EventCategory>();
        }

        public List<EventType> GetAllEventTypes()
        {
            return new List<EventType>();
        }
    }
}
