/*
 * Bit flags that mark which XML data kinds are present. Combine them with OR; None is zero.
 */
using System;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    [Flags]
    internal enum MetadataXmlDataType
    {
        None = 0,
        Events = 1 << 0,
        Ptz = 1 << 1,
        AnalyticsFrame = 1 << 2,
        AnalyticsExtension = 1 << 3
    }
}
