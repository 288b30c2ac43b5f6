/*
 * Holds either one search value or a set of keyed values. A non-empty single value takes
 * precedence, so GetValue and ToString ignore the dictionary whenever it is set.
 */
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Lpv
{
    public class LpvFilterValue
    {
        private string searchValue;
        private Dictionary<string, string> searchValues = new Dictionary<string, string>();


        public LpvFilterValue(Dictionary<string, string> searchValues)
        {
            this.searchValues = searchValues;
        }

        public LpvFilterValue(string searchValue)
        {
            this.searchValue = searchValue;
        }
        public LpvFilterValue()
        {
        }

        /// <summary>
        /// Set when there is a non-empty single value or at least one keyed value; the
        /// parameterless constructor gives an unset value.
        /// </summary>
        public bool IsSet => !string.IsNullOrEmpty(searchValue) || searchValues.Any();

        public string GetValue(string key)
        {
            if (!string.IsNullOrEmpty(searchValue))
            {
                return searchValue;
            }

            // Throws KeyNotFoundException when the key is absent and there is no single value.
            return searchValues[key];
        }
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(searchValue))
            {
                return searchValue;
            }

            // Keyed values {"a":"X","b":"Y"} give "X/Y", joined in the dictionary's enumeration
            // order with the keys dropped.
            return string.Join("/", searchValues.Values);
        }
    }
}
