using System;

namespace Telvonex.SearchAgents
{
    /// <summary>
    /// One option of a list filter: its id, its text and the value searched for when it is chosen
    /// (the text, unless a value is given).
    /// </summary>
    public class FilterOption
    {
        public FilterOption(Guid id, string description, FilterValueWrapper value = null)
        {
            Id = id;
            Description = description;
            Value = value ?? new FilterValueWrapper(description);
        }

        public Guid Id { get; }

        public string Description { get; }

        public FilterValueWrapper Value { get; }

        public override string ToString() => Description;
    }
}
