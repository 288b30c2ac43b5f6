using System;
using System.Runtime.Serialization;

namespace CameraAssistantExtension.DeviceBrowser
{
    /// <summary>
    /// An application (by its store number) in one version. Two are equal when number and version
    /// match, so sets of forgotten versions and install-state comparisons work by value.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AcapVersion
    {
        public AcapVersion()
        {
        }

        public AcapVersion(int id, string version)
        {
            Id = id;
            Version = version;
        }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Version { get; set; }

        public override bool Equals(object obj)
        {
            return obj is AcapVersion other && other.Id == Id && other.Version == Version;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode() ^ (Version?.GetHashCode() ?? 0);
        }
    }
}
