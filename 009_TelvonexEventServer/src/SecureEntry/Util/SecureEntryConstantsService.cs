/*
 * Loads Secure Entry constants (event types, event categories, command types and audit
 * definitions) from "<name>.json" files in the SecureEntryWsClient data folder, deserializing each
 * with Json.NET into a container type. Every call reads and parses its file again. A null
 * container, or a null list inside it, gives an empty list. A missing file throws
 * FileNotFoundException from File.ReadAllText, and SecureEntryPlugin.GetCategories catches that
 * and returns no categories.
 */
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using Telvonex.OptimizerCommon;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace Telvonex.EventServer.SecureEntry.Util
{
    internal class SecureEntryConstantsService : ISecureEntryConstantsService
    {
        private const string EventTypesFileName = "mxp_events";
        private const string EventsCategoriesFileName = "mxp_events_categories";
        private const string CommandTypesFileName = "mxp_commands";
        private const string AuditFileName = "mxp_audit";

        public List<EventType> GetAllEventTypes()
        {
            var eventTypesContainer = JsonConvert.DeserializeObject<EventTypesContainer>(GetJsonStringFromFile(EventTypesFileName));
            // The null-conditional check covers both JSON that deserializes to null and a
            // container whose Events list is absent.
            if (eventTypesContainer?.Events == null)
            {
                return new List<EventType>();
            }

            return eventTypesContainer.Events;
        }

        public List<EventCategory> GetAllEventCategories()
        {
            var eventCategoriesContainer = JsonConvert.DeserializeObject<EventCategoriesContainer>(GetJsonStringFromFile(EventsCategoriesFileName));
            if (eventCategoriesContainer?.Categories == null)
            {
                return new List<EventCategory>();
            }

            return eventCategoriesContainer.Categories;
        }

        public List<Command> GetAllCommandTypes()
        {
            var commandsContainer = JsonConvert.DeserializeObject<CommandsContainer>(GetJsonStringFromFile(CommandTypesFileName));
            if (commandsContainer?.Commands == null)
            {
                return new List<Command>();
            }

            return commandsContainer.Commands;
        }

        public List<AuditDefinition> GetAllAuditDefinitions()
        {
            var auditContainer = JsonConvert.DeserializeObject<AuditDefinitionContainer>(GetJsonStringFromFile(AuditFileName));
            if (auditContainer?.Items == null)
            {
                return new List<AuditDefinition>();
            }

            return auditContainer.Items;
        }

        private string GetJsonStringFromFile(string fileName)
        {
            // The name gets a ".json" extension, so EventTypesFileName resolves to mxp_events.json
            // inside SecureEntryDataFolder.
            return File.ReadAllText(Path.Combine(Protocol.SecureEntryWsClient.SecureEntryDataFolder, $"{fileName}.json"));
        }
    }
}
