namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// A name and value of an event's source or data, e.g. carID = 17.
    /// </summary>
    public class SimpleItem
    {
        public SimpleItem(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }

        public override string ToString() => Name + "=" + Value;
    }
}
