/*
 * Builds, once per process, the list of forensic search filters shown to the user, and returns the
 * same list on every later call. GetList loads the metadata search configuration and adds a filter
 * for each search option that the configuration enables. Each filter draws on one of the static
 * option lists or on fixed numeric bounds. Finally the display names get a zero-padded sequence
 * prefix. The speed filter's bounds and unit label depend on whether the current region uses the
 * metric system, through RegionalSpeedFilterMax and SpeedConverter.
 */
using Telvonex.OptimizerCommon.Metadata.Data;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.OptimizerCommon.Persistence.Stores.MetadataSearchConfig;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Telvonex.SearchAgents.ForensicSearch
{
    /// <summary>
    /// All state is static, so every caller shares the single cached filter list.
    /// </summary>
    class ForensicSearchFilterList
    {
        /// <summary>
        /// These ids become the values of the object type selection options. The four subtypes
        /// below are what IsVehicleTypeId tests for.
        /// </summary>
        public static readonly Guid ObjectTypeHumanId = new Guid("A1EEB1AE-7D82-4E9E-AE7E-83C3D8B869E6");
        public static readonly Guid ObjectTypeVehicleId = new Guid("693ABFF0-2EE9-4286-BF5A-16DD84938DB9");
        public static readonly Guid ObjectTypeBusId = new Guid("021A82C5-48DB-4C85-95D7-2632AD05FD1F");
        public static readonly Guid ObjectTypeCarId = new Guid("00E0F534-E590-4795-8038-C7BFCD33ED83");
        public static readonly Guid ObjectTypeTruckId = new Guid("0895A73F-F935-4A0E-9BAD-C411F583741B");
        public static readonly Guid ObjectTypeBikeId = new Guid("6DFDDEF1-8864-44AE-8303-8ADEB6FD240B");
        public static readonly Guid DayPartNightId = new Guid("B073EDF0-1F32-4DF9-B309-C7F73572A727");
        public static readonly Guid DayPartMorningId = new Guid("BD8EFAB1-2246-4660-98E7-DF20DA9533CB");
        public static readonly Guid DayPartAfternoonId = new Guid("F999CB64-885E-43C2-84C5-00677BB4D143");
        public static readonly Guid DayPartEveningId = new Guid("0B729634-D285-41E7-9681-D05415FAEBFC");

        /// <summary>
        /// Ids for the four options of the direction selection filter.
        /// </summary>
        public static readonly Guid DirectionRightId = new Guid("5DE826CF-073C-4A78-8900-3D876479149C");
        public static readonly Guid DirectionLeftId = new Guid("E8867A64-7F76-453C-B52F-33523ED85CC4");
        public static readonly Guid DirectionDownId = new Guid("DF31BBE1-E9D0-4D58-BD0B-EEABB2820D90");
        public static readonly Guid DirectionUpId = new Guid("71252884-B4BE-4FA3-8377-78E946B73B67");

        /// <summary>
        /// Color ids are shared by the vehicle, upper clothing and lower clothing color lists, so
        /// one color has the same id in each filter. Beige is offered only for clothing, and yellow
        /// is not offered for lower clothing.
        /// </summary>
        public static readonly Guid ColorWhiteId = new Guid("1BF15E66-54F3-4A25-9FC1-18C2E6577074");
        public static readonly Guid ColorBlackId = new Guid("5BCCA53B-79AA-46B8-AD87-27D036DF7953");
        public static readonly Guid ColorGrayId = new Guid("3A91CFD1-AD57-49B5-A402-7C8E731F8326");
        public static readonly Guid ColorRedId = new Guid("5C3F73A8-5778-4F7B-A2CE-BA81A3055DDB");
        public static readonly Guid ColorBlueId = new Guid("41F5B799-ABF5-4708-9F58-FE3E21242601");
        public static readonly Guid ColorGreenId = new Guid("6DC81D91-37FB-45FB-B449-37F92B4E74EC");
        public static readonly Guid ColorYellowId = new Guid("9F3FCE0B-5E8F-477B-B0A6-0DAD19CA8EC3");
        public static readonly Guid ColorBeigeId = new Guid("43818468-AA01-41A8-AF62-AC7F9914C736");

        /// <summary>
        /// Evaluated once when the type initializes: 200 in metric regions and 125 otherwise. It
        /// serves as the upper bound of the speed range filter, in the unit SpeedConverter reports.
        /// </summary>
        private static readonly double RegionalSpeedFilterMax = RegionInfo.CurrentRegion.IsMetric ? 200 : 125;

        /// <summary>
        /// Null until the first GetList call and never reset afterwards. Configuration changes made
        /// after that first call are therefore not reflected in the list.
        /// </summary>
        private static List<CustomSearchFilter> filterList = null;

        [Localizable(false)]
        public static UnitConverter SpeedConverter
        {
            get
            {
                // A new converter is built on each access. The factors are the conversions from
                // metres per second: 3.6 for km/h, or 2.23693629 for mph.
                if (RegionInfo.CurrentRegion.IsMetric)
                    return new UnitConverter("km/h", 3.6);
                else
                    return new UnitConverter("mph", 2.23693629);
            }
        }

        public static bool IsVehicleTypeId(Guid objectTypeId)
        {
            // Only the bus, car, truck and bike ids return true. The generic vehicle id and the
            // human id return false.
            return (objectTypeId == ObjectTypeBusId || objectTypeId == ObjectTypeCarId || objectTypeId == ObjectTypeTruckId || objectTypeId == ObjectTypeBikeId);
        }

        public static List<CustomSearchFilter> GetList()
        {
            // Cached path: the list, including its numbered names, is built only once, so the
            // prefixing loop never runs twice on the same filter.
            if (filterList != null)
                return filterList;

            // The configuration's ForensicSearchOptions flags decide which of the filter blocks
            // below contribute a filter.
            MetadataSearchConfiguration metadataSearchConfiguration = new MetadataSearchConfigurationService().Load();

            // Human and the generic vehicle come first, followed by the vehicle subtypes. This
            // order is the order of the selection options.
            var objectTypes = new List<FilterOption>
            {
                    new FilterOption(ObjectTypeHumanId, Properties.Resources.FsFilterOptionHuman),
                    new FilterOption(ObjectTypeVehicleId, Properties.Resources.FsFilterOptionVehicle),
                    new FilterOption(ObjectTypeBikeId, Properties.Resources.FsFilterOptionBike),
                    new FilterOption(ObjectTypeBusId, Properties.Resources.FsFilterOptionBus),
                    new FilterOption(ObjectTypeCarId, Properties.Resources.FsFilterOptionCar),
                    new FilterOption(ObjectTypeTruckId, Properties.Resources.FsFilterOptionTruck)
                };

            var directions = new List<FilterOption>
            {
                    new FilterOption(DirectionRightId, Properties.Resources.FsFilterOptionDirRight),
                    new FilterOption(DirectionLeftId, Properties.Resources.FsFilterOptionDirLeft),
                    new FilterOption(DirectionDownId, Properties.Resources.FsFilterOptionDirDown),
                    new FilterOption(DirectionUpId, Properties.Resources.FsFilterOptionDirUp),
                };

            var vehicleColors = new List<FilterOption>
            {
                    new FilterOption(ColorWhiteId, Properties.Resources.FsFilterOptionColorWhite),
                    new FilterOption(ColorBlackId, Properties.Resources.FsFilterOptionColorBlack),
                    new FilterOption(ColorGrayId, Properties.Resources.FsFilterOptionColorGray),
                    new FilterOption(ColorRedId, Properties.Resources.FsFilterOptionColorRed),
                    new FilterOption(ColorBlueId, Properties.Resources.FsFilterOptionColorBlue),
                    new FilterOption(ColorGreenId, Properties.Resources.FsFilterOptionColorGreen),
                    new FilterOption(ColorYellowId, Properties.Resources.FsFilterOptionColorYellow),
                };

            // Upper clothing uses the full set of eight colors.
            var upperClothingColors = new List<FilterOption>
            {
                    new FilterOption(ColorWhiteId, Properties.Resources.FsFilterOptionColorWhite),
                    new FilterOption(ColorBlackId, Properties.Resources.FsFilterOptionColorBlack),
                    new FilterOption(ColorGrayId, Properties.Resources.FsFilterOptionColorGray),
                    new FilterOption(ColorRedId, Properties.Resources.FsFilterOptionColorRed),
                    new FilterOption(ColorBlueId, Properties.Resources.FsFilterOptionColorBlue),
                    new FilterOption(ColorGreenId, Properties.Resources.FsFilterOptionColorGreen),
                    new FilterOption(ColorYellowId, Properties.Resources.FsFilterOptionColorYellow),
                    new FilterOption(ColorBeigeId, Properties.Resources.FsFilterOptionColorBeige),
                };

            // Lower clothing leaves out yellow but keeps beige.
            var lowerClothingColors = new List<FilterOption>
            {
                    new FilterOption(ColorWhiteId, Properties.Resources.FsFilterOptionColorWhite),
                    new FilterOption(ColorBlackId, Properties.Resources.FsFilterOptionColorBlack),
                    new FilterOption(ColorGrayId, Properties.Resources.FsFilterOptionColorGray),
                    new FilterOption(ColorRedId, Properties.Resources.FsFilterOptionColorRed),
                    new FilterOption(ColorBlueId, Properties.Resources.FsFilterOptionColorBlue),
                    new FilterOption(ColorGreenId, Properties.Resources.FsFilterOptionColorGreen),
                    new FilterOption(ColorBeigeId, Properties.Resources.FsFilterOptionColorBeige),
                };

            // The field is assigned before it is filled. The order of the flag checks below
            // therefore sets both the display order and the numbering prefixes.
            filterList = new List<CustomSearchFilter>();

            // Region filter: it takes no option list, only its fixed id and the display name for
            // its type.
            if (metadataSearchConfiguration.ForensicSearchOptions.Region)
            {
                filterList.Add(new RegionFilter()
                {
                    Id = new Guid("B896E1F9-C133-4C56-AA65-34BE8DE6D21C"),
                    FilterType = SearchFilterType.Region,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.Region),
                    Description = string.Empty,
                });
            }

            //acceptableValues
            if (metadataSearchConfiguration.ForensicSearchOptions.Direction)
            {
                // More than one direction may be chosen at once.
                filterList.Add(new SelectionFilter(directions)
                {
                    Id = new Guid("03C03DD0-D47B-4171-B2E1-033DCD37DF5A"),
                    FilterType = SearchFilterType.Direction,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.Direction),
                    Description = string.Empty,
                    AllowMultipleValues = true
                });
            }

            if (metadataSearchConfiguration.ForensicSearchOptions.ObjectType)
            {
                // Object types also accept several values, so a search can, for example, include
                // both humans and cars.
                filterList.Add(new SelectionFilter(objectTypes)
                {
                    Id = new Guid("AEE3DB7B-1FC9-40BF-9F76-67718DE7E9C1"),
                    FilterType = SearchFilterType.ObjectType,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.ObjectType),
                    Description = string.Empty,
                    AllowMultipleValues = true
                });
            }

            //range
            if (metadataSearchConfiguration.ForensicSearchOptions.Speed)
            {
                // Both bound pairs run from 0 to the regional maximum. The name carries the
                // display unit, for example km/h in a metric region.
                filterList.Add(new NumericRangeFilter(0, RegionalSpeedFilterMax, 0, RegionalSpeedFilterMax, 1)
                {
                    Id = new Guid("3DC7DD59-D39A-45F8-92EE-A5753EC90365"),
                    FilterType = SearchFilterType.Speed,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.Speed, SpeedConverter.DisplayUnit),
                    Description = string.Empty,
                });
            }

            //text
            if (metadataSearchConfiguration.ForensicSearchOptions.LicensePlate)
            {
                // Free-text license plate filter. Like the others, it is added only when its
                // configuration flag is set.
                filterList.Add(new TextSearchFilter()
                {
                    Id = new Guid("4F6AEEE0-27B9-442E-9B5D-0F5E803ABA49"),
                    FilterType = SearchFilterType.LicensePlate,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.LicensePlate),
                    Description = string.Empty,
                });
            }

            if (metadataSearchConfiguration.ForensicSearchOptions.VehicleColor)
            {
                // Color filters take their option list in the constructor. The vehicle filter gets
                // the seven vehicle colors.
                filterList.Add(new ColorFilter(vehicleColors)
                {
                    Id = new Guid("4DB5E01A-D510-4188-BE23-68D71700485D"),
                    FilterType = SearchFilterType.VehicleColor,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.VehicleColor),
                    Description = string.Empty,
                });
            }

            if (metadataSearchConfiguration.ForensicSearchOptions.UpperBodyClothingColor)
            {
                // Upper and lower clothing filters have separate ids and types, but their color
                // ids overlap with the vehicle colors.
                filterList.Add(new ColorFilter(upperClothingColors)
                {
                    Id = new Guid("5A7A198C-E67B-4465-9A37-ED14FAA46278"),
                    FilterType = SearchFilterType.ClothingColorUpper,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.ClothingColorUpper),
                    Description = string.Empty,
                });
            }

            if (metadataSearchConfiguration.ForensicSearchOptions.LowerBodyClothingColor)
            {
                filterList.Add(new ColorFilter(lowerClothingColors)
                {
                    Id = new Guid("892E4F4B-0B06-4865-9B62-90D599829CD5"),
                    FilterType = SearchFilterType.ClothingColorLower,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.ClothingColorLower),
                    Description = string.Empty,
                });
            }

            if (metadataSearchConfiguration.ForensicSearchOptions.TimeOfDay)
            {
                // Time of day uses the bounds 0 and 24, matching the hours of a day.
                filterList.Add(new SectorFilter(0, 24, 0, 24, 1)
                {
                    Id = new Guid("A73EFED9-87E4-4C51-B929-77B021805672"),
                    FilterType = SearchFilterType.TimeOfDay,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.TimeOfDay),
                    Description = string.Empty,
                });
            }

            if (metadataSearchConfiguration.ForensicSearchOptions.MinimumSceneTime)
            {
                // Minimum time in scene is a single numeric filter. The other arguments, 0 and
                // 300, bound it.
                filterList.Add(new NumericFilter(1, 0, 300, 1)
                {
                    Id = new Guid("A574DC35-5254-4D14-90C6-D19FA3EC3086"),
                    FilterType = SearchFilterType.MinTimeInScene,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.MinTimeInScene),
                    Description = string.Empty,
                });
            }

            if (metadataSearchConfiguration.ForensicSearchOptions.SwayingObjectAmount)
            {
                // Swaying objects share the range filter type with speed, but on a fixed scale
                // from 0 to 100.
                filterList.Add(new NumericRangeFilter(5, 100, 0, 100, 1)
                {
                    Id = new Guid("4F6962AE-35B6-4971-8C28-EC75F9C15FD5"),
                    FilterType = SearchFilterType.SwayingObjects,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.SwayingObjects),
                    Description = string.Empty,
                });
            }

            // Prefix width is one digit plus one for each full ten filters. With 9 filters the
            // width is 1, giving "1." to "9.". With 10 filters it is 2, giving "01." to "10.", so
            // the numbers line up.
            int count = 1 + filterList.Count() / 10;
            for (int i = 0; i < filterList.Count(); i++)
            {
                // The one-based index is left-padded with zeros to the computed width. For
                // example, index 2 with width 2 becomes "03".
                string header = (i + 1).ToString().PadLeft(count, '0');
                // The prefixed name replaces the original, so "Speed (km/h)" in third place of ten
                // becomes "03. Speed (km/h)". Because names are changed in place, later code sees
                // only the numbered names.
                filterList[i].Name = string.Format(header + ". " + filterList[i].Name, new object[0]);
            }

            // When no option is enabled, an empty list is returned and cached.
            return filterList;
        }
    }
}
