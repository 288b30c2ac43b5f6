/*
 * Value key made of two Guids. Equality, hashing and both operators compare ObjectId and Kind, so
 * two instances made from the same item match in dictionaries and sets.
 */
using System;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util.Data
{
    /// <summary>
    /// Identifies a device item by its id and kind, so reports and lookups don't hold the item.
    /// </summary>
    public class DeviceId : IEquatable<DeviceId>
    {
        public DeviceId(Item device)
            : this(device.FQID.ObjectId, device.FQID.Kind)
        {
        }

        public DeviceId(Guid objectId, Guid kind)
        {
            ObjectId = objectId;
            Kind = kind;
        }

        public Guid ObjectId { get; }

        public Guid Kind { get; }

        public bool Equals(DeviceId other) => !(other is null) && other.ObjectId == ObjectId && other.Kind == Kind;

        public override bool Equals(object obj) => Equals(obj as DeviceId);

        /// <summary>
        /// XOR of the two hashes; equal ids always give equal hashes, as Equals requires.
        /// </summary>
        public override int GetHashCode() => ObjectId.GetHashCode() ^ Kind.GetHashCode();

        public static bool operator ==(DeviceId a, DeviceId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(DeviceId a, DeviceId b) => !(a == b);

        /// <summary>
        /// Only the object id is printed, so ids differing in Kind alone look the same as text.
        /// </summary>
        public override string ToString() => ObjectId.ToString();
    }
}
