/*
 * Condition that holds when any item of a SimpleItemList has the given name and a value that
 * starts with one of the candidate strings, or contains one when PartialMatch is set, compared
 * ordinally with optional case folding.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    public class StringCondition : ICondition
    {
        public StringCondition(string name, string value, bool partialMatch = false, bool ignoreCase = false)
            : this(name, new List<string> { value }, partialMatch, ignoreCase)
        { }

        public StringCondition(string name, List<string> valueList, bool partialMatch = false, bool ignoreCase = false)
        {
            Name = name;
            Value = valueList;
            PartialMatch = partialMatch;
            IgnoreCase = ignoreCase;
        }

        public string Name { get; }
        public List<string> Value { get; }
        public bool PartialMatch { get; }
        public bool IgnoreCase { get; }

        /// <summary>
        /// A null holder gives false; item names are always compared exactly and case-sensitively,
        /// and only the values use the IgnoreCase setting.
        /// </summary>
        public bool MatchAny(SimpleItemList itemHolder)
        {
            return itemHolder != null && itemHolder.Items.Any(item => item.Name == Name &&
                    MatchStrings(IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal, item.Value));
        }

        /// <summary>
        /// Example: value "ABC123" with candidate "123" gives pos 3, so it matches only when
        /// PartialMatch is set; candidate "abc" with IgnoreCase gives pos 0 and matches either way.
        /// </summary>
        private bool MatchStrings(StringComparison comparison, string itemValue)
        {
            foreach (string v in Value)
            {
                int pos = itemValue.IndexOf(v, comparison);
                if (pos == 0)
                {
                    return true;
                }

                if (PartialMatch && pos >= 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
