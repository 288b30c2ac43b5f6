/*
 * Object class names read from XML, and each member's XmlEnum text matches its name. Vehical and
 * Vehicle are separate members, so each text deserializes to its own value; None has no XmlEnum,
 * so its member name is used.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public enum ClassType
    {
        None,
        [XmlEnum(Name = "Animal")] Animal,
        [XmlEnum(Name = "Face")] Face,
        [XmlEnum(Name = "Human")] Human,
        [XmlEnum(Name = "Vehical")] Vehical,
        [XmlEnum(Name = "Vehicle")] Vehicle,
        [XmlEnum(Name = "Other")] Other
    }
}
