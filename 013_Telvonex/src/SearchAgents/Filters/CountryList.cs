using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Telvonex.SearchAgents.Properties;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// The countries (ISO 3166 two-letter codes) a plate or container can be from, read from the
    /// CountryList resource (a JSON list of Code and Name).
    /// </summary>
    public static class CountryList
    {
        public static List<Country> GetList()
        {
            return JsonConvert.DeserializeObject<List<Country>>(Encoding.UTF8.GetString(Resources.CountryList));
        }
    }
}
