using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// A group of the device tree with its sub-groups and devices. IsLoaded is false while the
    /// children have not been read yet. Two folders are equal when name and path are equal.
    /// </summary>
    public class Folder : IEquatable<Folder>
    {
        public Folder(string name) : this(name, null, null, null)
        {
        }

        public Folder(string name, string path, Folder parent, object userData)
        {
            Name = name;
            Path = path;
            Parent = parent;
            UserData = userData;
        }

        public string Name { get; }

        public string Path { get; }

        public Folder Parent { get; }

        /// <summary>
        /// The configuration item the folder was read from, if any.
        /// </summary>
        public object UserData { get; }

        public bool IsLoaded { get; set; }

        public IEnumerable<Folder> FolderList { get; set; } = Enumerable.Empty<Folder>();

        public IEnumerable<Device> DeviceList { get; set; } = Enumerable.Empty<Device>();

        public bool Equals(Folder other)
        {
            return other != null && other.Name == Name && other.Path == Path;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Folder);
        }

        public override int GetHashCode()
        {
            return (Name ?? string.Empty).GetHashCode() ^ (Path ?? string.Empty).GetHashCode();
        }
    }
}
