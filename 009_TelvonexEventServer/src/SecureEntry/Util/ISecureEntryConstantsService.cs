/*
 * Declares synchronous getters that return lists of event types, event categories, command types
 * and audit definitions, with no cancellation token.
 */
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Util
{
    internal interface ISecureEntryConstantsService
    {
        List<EventType> GetAllEventTypes();
        List<EventCategory> GetAllEventCategories();
        List<Command> GetAllCommandTypes();
        List<AuditDefinition> GetAllAuditDefinitions();
    }
}
