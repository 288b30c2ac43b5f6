/*
 * Dictionary pairing each VideoOS.Platform Item with one TimeRange; it adds no members.
 */
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata
{
    internal class DataRangeCollection : Dictionary<Item, TimeRange>
    { } 
}
