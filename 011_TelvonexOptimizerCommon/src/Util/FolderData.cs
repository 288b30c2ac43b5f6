using System;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// A folder a device is listed under besides its own; folders sort by name.
    /// </summary>
    public class FolderData : IComparable<FolderData>
    {
        public FolderData(string name, string pathName = null)
        {
            Name = name;
            PathName = pathName ?? name;
        }

        public string Name { get; }

        /// <summary>
        /// The folder's path from the top, "/" between the names.
        /// </summary>
        public string PathName { get; }

        public int CompareTo(FolderData other)
        {
            return string.Compare(Name, other?.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
