using System;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// An option that searches for the given text, the same for every data source.
    /// </summary>
    public class StringFilterOption : FilterOption
    {
        public StringFilterOption(Guid id, string description, string value)
            : base(id, description, new FilterValueWrapper(value))
        {
        }
    }
}
