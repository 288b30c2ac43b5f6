/*
 * Pan-tilt-zoom movement state; its XML form is the uppercase text set by XmlEnum.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Ptz
{
    public enum MoveStatus
    {
        [XmlEnum(Name = "IDLE")]
        Idle,
        [XmlEnum(Name = "MOVING")]
        Moving,
        [XmlEnum(Name = "UNKNOWN")]
        Unknown
    }
}
