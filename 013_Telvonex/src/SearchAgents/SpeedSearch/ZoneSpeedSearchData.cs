/*
 * Describes the zone speed search in two ways. First, it maps each search filter type to a field
 * of the speed-monitor "TrackExitedZone" event, converting speed with a unit chosen from the
 * machine's region. Second, it builds the filters offered to the user, based on the saved metadata
 * search configuration. The filter list is built on the first call and cached in a static field,
 * so later calls return the same list even if the configuration changes.
 */
using Telvonex.OptimizerCommon.Metadata.Data;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.OptimizerCommon.Persistence.Stores.MetadataSearchConfig;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Metadata;
using Telvonex.SearchAgents.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Telvonex.SearchAgents.SpeedSearch
{
    [Localizable(false)]
    internal class ZoneSpeedSearchData
    {
        private static readonly Guid ObjectTypeHumanId = new System.Guid("F047B786-59A2-4AB1-A889-173CFA31EFD5");
        private static readonly Guid ObjectTypeVehicleId = new System.Guid("897DEC35-3C68-4058-BF24-7D9CD6301403");
        /// <summary>
        /// Evaluated once when the type loads. Metric regions get the "km/h" label with factor 3.6,
        /// and all other regions get "mph" with 2.23693629.
        /// </summary>
        private static readonly UnitConverter SpeedConverter = RegionInfo.CurrentRegion.IsMetric ? new UnitConverter("km/h", 3.6, 0) : new UnitConverter("mph", 2.23693629, 0);

        /// <summary>
        /// Only the vehicle option is offered in the object type selection.
        /// </summary>
        private static readonly List<FilterOption> ObjectTypes = new List<FilterOption>
        {
            new FilterOption(ObjectTypeVehicleId, Resources.FsFilterOptionVehicle),
        };

        /// <summary>
        /// Upper bound of the speed range slider, chosen by the same region check as the unit: 105
        /// for metric regions and 65 otherwise.
        /// </summary>
        private static readonly double RegionalSpeedFilterMax = RegionInfo.CurrentRegion.IsMetric ? 105 : 65;

        /// <summary>
        /// Null means the list has not been built yet. Once set, it is never rebuilt.
        /// </summary>
        private static List<CustomSearchFilter> filterList = null;

        /// <summary>
        /// Binds the ZoneSpeed type to the event topic. Only max_speed is given the speed
        /// converter, while classification and profile_id are passed without conversion.
        /// </summary>
        public static AcapDefinition AcapDefinition { get; } = new AcapDefinition(
            AcapType.ZoneSpeed,
            "tnsaxis:CameraApplicationPlatform/SpeedMonitor/TrackExitedZone",
            new List<IAcapFilterDefinition>
            {
                new ExtendedAcapFilterDefinition(SearchFilterType.ZoneMaxSpeed, "max_speed", SpeedConverter),
                new ExtendedAcapFilterDefinition(SearchFilterType.ObjectType, "classification"),
                new ExtendedAcapFilterDefinition(SearchFilterType.SpeedZoneName, "profile_id")
            });

        public static IReadOnlyList<CustomSearchFilter> GetFilterList()
        {
            // Returning the cached list also keeps the numbering loop below from prefixing the
            // names a second time.
            if (filterList != null)
            {
                return filterList;
            }


            var metadataSearchConfigService = new MetadataSearchConfigurationService();
            var currentConfig = metadataSearchConfigService.Load();

            filterList = new List<CustomSearchFilter>();

            // Each filter is added only when its flag is set in the saved configuration, always in
            // the order max speed, object type, zone name.
            if (currentConfig.ZoneSpeedSearchOptions.MaxSpeed)
            {
                // The range runs from 0 to the regional maximum, and the name includes the display
                // unit, for example km/h.
                filterList.Add(new NumericRangeFilter(0, RegionalSpeedFilterMax, 0, RegionalSpeedFilterMax, 1)
                {
                    Id = new Guid("53BF370E-F75B-4BF6-A2DD-97F6C72DD2D6"),
                    FilterType = SearchFilterType.ZoneMaxSpeed,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.ZoneMaxSpeed, SpeedConverter.DisplayUnit),
                    Description = string.Empty
                });
            }

            if (currentConfig.ZoneSpeedSearchOptions.ObjectType)
            {
                filterList.Add(new SelectionFilter(ObjectTypes)
                {
                    Id = new Guid("E34BA857-7E2D-409D-A81D-A1A75BD97E36"),
                    FilterType = SearchFilterType.ObjectType,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.ObjectType, null),
                    Description = string.Empty,
                    AllowMultipleValues = true
                });
            }

            if (currentConfig.ZoneSpeedSearchOptions.ZoneName)
            {
                filterList.Add(new TextSearchFilter()
                {
                    Id = new Guid("5BEA48CE-5FE8-43AE-9FC1-0AE9D0258001"),
                    FilterType = SearchFilterType.SpeedZoneName,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.SpeedZoneName),
                    Description = string.Empty
                });
            }

            // Numbers the filters by their final position, so gaps never appear. For example, with
            // MaxSpeed disabled, the object type filter becomes "1. …" and the zone name filter
            // becomes "2. …".
            for (int i = 0; i < filterList.Count(); i++)
            {
                filterList[i].Name = string.Format("{0}. {1}", i + 1, filterList[i].Name);
            }

            return filterList;
        }
    }
}
