/*
 * JSON wrapper whose categories key holds the event categories; the list is stored as given and
 * may be null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    class EventCategoriesContainer
    {
        [JsonProperty("categories")]
        public List<EventCategory> Categories { get; }

        [JsonConstructor]
        public EventCategoriesContainer(List<EventCategory> categories)
        {
            Categories = categories;
        }
    }
}
