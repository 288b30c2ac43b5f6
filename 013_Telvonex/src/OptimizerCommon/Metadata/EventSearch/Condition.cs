/*
 * Describes a named condition with one or more candidate values. MatchAny tests whether any item
 * in a SimpleItemList has that exact name and a value that starts with, or when PartialMatch is
 * set contains, a candidate. Comparison is ordinal, optionally ignoring case.
 */
using System;
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    internal class Condition
    {
        /// <summary>
        /// Wraps the single value in a one-element list so that matching handles both constructors
        /// the same way.
        /// </summary>
        public Condition(string name, string value, bool partialMatch = false, bool ignoreCase = false)
            : this(name, new List<string> { value }, partialMatch, ignoreCase)
        {

        }

        public Condition(string name, List<string> valueList, bool partialMatch = false, bool ignoreCase = false)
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

        public bool MatchAny(SimpleItemList itemHolder)
        {
            var comparison = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            // A null holder matches nothing.
            if (itemHolder == null) return false;

            foreach (var item in itemHolder.Items)
            {
                // Item names are compared exactly; IgnoreCase applies only to values.
                if (item.Name != Name) continue;

                foreach (var compareValue in Value)
                {
                    // For candidate "car", "carrier" gives index 0 and matches; "racecar" gives 4,
                    // which matches only when PartialMatch is set.
                    var index = item.Value.IndexOf(compareValue, comparison);
		            //if index 0 return true. else if partialMatch and index > -1 return true
		            if (index == 0) return true;
                    else if (PartialMatch && index > -1) return true;		
                }
            }
            return false;
        }
    }
}
