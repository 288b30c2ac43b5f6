/*
 * Defines a one-method contract for turning a filter value into a display string. There are two
 * implementations: a lookup in a supplied dictionary and a sentence-case formatter.
 */
using System.Collections.Generic;

namespace Telvonex.SearchAgents
{
    public interface IFilterValueConverter
    {
        string GetValue(string value);
    }

    public class ListFilterValueConverter : IFilterValueConverter
    {
        Dictionary<string, string> valueList;

        public ListFilterValueConverter(Dictionary<string, string> valueList)
        {
            this.valueList = valueList;
        }

        public string GetValue(string key)
        {
            // Keys missing from the dictionary give an empty string instead of throwing.
            if (valueList.ContainsKey(key))
                return valueList[key];
            else
                return string.Empty;
        }
    }

    public class SentenceCaseFilterValueConverter : IFilterValueConverter
    {
        public string GetValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            // "hELLO wORLD" becomes "Hello world"; a one-character input leaves an empty
            // remainder.
            return value.Substring(0, 1).ToUpper() + value.Substring(1, value.Length - 1).ToLower();
        }
    }

}
