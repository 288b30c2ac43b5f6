using System;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// A folder a device is listed under besides its own; folders sort by name.
    /// </summary>
    public class FolderData : IComparable<FolderData>
    {
        public FolderData(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public int CompareTo(FolderData other)
        {
            return string.Compare(Name, other?.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
