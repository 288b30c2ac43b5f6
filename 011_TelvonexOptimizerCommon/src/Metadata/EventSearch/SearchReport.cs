/*
 * Holds the per-device match reports of one search, keyed by DeviceId, and renders them as a
 * single summary line.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Util.Data;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    [Localizable(false)]
    public class SearchReport
    {
        public Dictionary<DeviceId, DeviceReport> DeviceReports { get; } = new Dictionary<DeviceId, DeviceReport>();
        
        public SearchReport()
        { }

        /// <summary>
        /// Seeds one report per device, named after the device; devices that yield equal DeviceId
        /// keys collapse into one entry because the indexer replaces instead of throwing.
        /// </summary>
        public SearchReport(IEnumerable<Item> devices)
        {
            foreach (Item device in devices)
            {
                DeviceReports[new DeviceId(device)] = new DeviceReport(device.Name);
            }
        }

        /// <summary>
        /// Example: two devices with 3 and 5 matches give "Total matches: 8. " followed by both
        /// device strings joined with " | ".
        /// </summary>
        public override string ToString()
        {
            return string.Format("Total matches: {0}. ", DeviceReports.Values.Sum(d => d.MatchCount)) +
                   string.Join(" | ", DeviceReports.Values.Select(d => d.ToString()));
        }
    }
}
