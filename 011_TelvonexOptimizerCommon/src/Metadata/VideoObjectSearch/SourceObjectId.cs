/*
 * Identifies a tracked object by device, source and object id, with value equality so that it can
 * key dictionaries and sets.
 */
using System;
using System.ComponentModel;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// Identifies an object: the device, the metadata producer (source) that tracked it and the id
    /// the producer gave it.
    /// </summary>
    public class SourceObjectId : IEquatable<SourceObjectId>
    {
        public SourceObjectId(DeviceId deviceId, string source, string objectId)
        {
            DeviceId = deviceId;
            // A null source or object id becomes empty, so equality, hashing and ToString need no
            // null checks, and null and empty compare equal.
            Source = source ?? string.Empty;
            ObjectId = objectId ?? string.Empty;
        }

        public DeviceId DeviceId { get; }

        public string Source { get; }

        public string ObjectId { get; }

        public bool Equals(SourceObjectId other) => !(other is null) && other.DeviceId == DeviceId && other.Source == Source && other.ObjectId == ObjectId;

        public override bool Equals(object obj) => Equals(obj as SourceObjectId);

        /// <summary>
        /// The three hashes are XORed, so equal ids hash alike; swapping Source and ObjectId gives
        /// the same hash.
        /// </summary>
        public override int GetHashCode() => DeviceId.GetHashCode() ^ Source.GetHashCode() ^ ObjectId.GetHashCode();

        [Localizable(false)]
        public override string ToString() => $"{DeviceId}:{Source}:{ObjectId}";
    }
}
