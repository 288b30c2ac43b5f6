/*
 * Builds the vehicle search's filters the first time GetList is called and keeps them in a static
 * field. Later calls get the same list, so changes to the saved configuration after that are not
 * picked up. Each filter is added only when its flag in the saved vehicle search options is set,
 * in a fixed order. Every option carries the text to search for, which FilterService reads back
 * for the data source of the ACAP being searched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Persistence.Stores.MetadataSearchConfig;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;

namespace Telvonex.SearchAgents.Lpv
{
    /// <summary>
    /// The vehicle search's own filters (the plate itself is the Smart Client's license plate
    /// filter). Built once from the saved configuration, like the other agents' lists.
    /// </summary>
    [Localizable(false)]
    internal class CustomLpvSearchFilterList
    {
        /// <summary>
        /// This is null until the first GetList call, and afterwards holds the one list that every
        /// caller shares.
        /// </summary>
        private static List<CustomSearchFilter> filterList;

        public static List<CustomSearchFilter> GetList()
        {
            if (filterList != null)
            {
                return filterList;
            }

            // The configuration is loaded only on the first call, because the cached list is
            // returned before this line is reached.
            VehicleSearchOptions options = new MetadataSearchConfigurationService().Load().VehicleSearchOptions;

            // Each country option shows the country's text and searches for its code, the same for
            // every data source.
            var countries = CountryList.GetList().Select(c => (FilterOption)new StringFilterOption(c.Id, c.ToString(), c.Code)).ToList();
            // Vehicle types and colors search for the same lower-case word whatever the ACAP.
            var vehicleTypes = new List<FilterOption>
            {
                new StringFilterOption(new Guid("6C0E1B2A-1D54-4F5E-9C3B-2F4B1E0A7C01"), Resources.FsFilterOptionCar, "car"),
                new StringFilterOption(new Guid("6C0E1B2A-1D54-4F5E-9C3B-2F4B1E0A7C02"), Resources.FsFilterOptionBus, "bus"),
                new StringFilterOption(new Guid("6C0E1B2A-1D54-4F5E-9C3B-2F4B1E0A7C03"), Resources.FsFilterOptionTruck, "truck"),
                new StringFilterOption(new Guid("6C0E1B2A-1D54-4F5E-9C3B-2F4B1E0A7C04"), Resources.FsFilterOptionBike, "bike")
            };
            var colors = new List<FilterOption>
            {
                new StringFilterOption(new Guid("0D6F3E21-8B0A-4C49-A7E2-5B9C3D1F6E01"), Resources.FsFilterOptionColorWhite, "white"),
                new StringFilterOption(new Guid("0D6F3E21-8B0A-4C49-A7E2-5B9C3D1F6E02"), Resources.FsFilterOptionColorBlack, "black"),
                new StringFilterOption(new Guid("0D6F3E21-8B0A-4C49-A7E2-5B9C3D1F6E03"), Resources.FsFilterOptionColorGray, "gray"),
                new StringFilterOption(new Guid("0D6F3E21-8B0A-4C49-A7E2-5B9C3D1F6E04"), Resources.FsFilterOptionColorRed, "red"),
                new StringFilterOption(new Guid("0D6F3E21-8B0A-4C49-A7E2-5B9C3D1F6E05"), Resources.FsFilterOptionColorBlue, "blue"),
                new StringFilterOption(new Guid("0D6F3E21-8B0A-4C49-A7E2-5B9C3D1F6E06"), Resources.FsFilterOptionColorGreen, "green"),
                new StringFilterOption(new Guid("0D6F3E21-8B0A-4C49-A7E2-5B9C3D1F6E07"), Resources.FsFilterOptionColorYellow, "yellow")
            };
            // The ACAPs write the direction differently.
            var directionIn = new FilterOption(new Guid("A5D2C7E4-3F1B-4B6A-8E9D-1C2B3A4F5E01"), Resources.LpvFilterDirectionOptionIn,
                new FilterValueWrapper(new Dictionary<DataSourceType, string>
                {
                    { DataSourceType.Alpv, "in" }, { DataSourceType.Lpr, "in" }, { DataSourceType.Cammra, "in" }, { DataSourceType.Vaxtor, "closer" }
                }));
            // The out option mirrors the in option, with Vaxtor writing "away" where the others
            // write "out". LpvAcapList gives Vaxtor's direction a converter that pairs "closer"
            // and "away" with display texts.
            var directionOut = new FilterOption(new Guid("A5D2C7E4-3F1B-4B6A-8E9D-1C2B3A4F5E02"), Resources.LpvFilterDirectionOptionOut,
                new FilterValueWrapper(new Dictionary<DataSourceType, string>
                {
                    { DataSourceType.Alpv, "out" }, { DataSourceType.Lpr, "out" }, { DataSourceType.Cammra, "out" }, { DataSourceType.Vaxtor, "away" }
                }));

            // Filters are appended in the order of the checks below, and that order also fixes the
            // numbers added to their names.
            filterList = new List<CustomSearchFilter>();
            // A cleared option flag leaves its filter out entirely, and the filters that remain
            // close up in the numbering.
            if (options.Country)
            {
                // Country and color use a tag filter with a drop-down, vehicle type uses a
                // selection filter and direction a two-choice filter. These are the three kinds
                // from which FilterService reads option values.
                filterList.Add(new TagFilter(countries)
                {
                    Id = new Guid("3E8B5C1D-7A2F-4D6E-9B0C-8F1A2E3D4C01"),
                    FilterType = SearchFilterType.Country,
                    Name = Resources.LpvFilterCountryName,
                    Description = Resources.LpvFilterCountryDescription,
                    Watermark = Resources.LpvFilterCountryWatermark,
                    DropDownButtonEnabled = true
                });
            }
            if (options.RegionOfOrigin)
            {
                // Region of origin, brand and model are free-text filters without options.
                filterList.Add(new TextSearchFilter
                {
                    Id = new Guid("3E8B5C1D-7A2F-4D6E-9B0C-8F1A2E3D4C02"),
                    FilterType = SearchFilterType.RegionOfOrigin,
                    Name = Resources.LpvFilterRegionOfOriginName,
                    Description = Resources.LpvFilterRegionOfOriginDescription,
                    Watermark = Resources.LpvFilterRegionOfOriginWatermark
                });
            }
            if (options.VehicleType)
            {
                filterList.Add(new SelectionFilter(vehicleTypes)
                {
                    Id = new Guid("3E8B5C1D-7A2F-4D6E-9B0C-8F1A2E3D4C03"),
                    FilterType = SearchFilterType.VehicleType,
                    Name = Resources.LpvFilterVehicleTypeName,
                    Description = Resources.LpvFilterVehicleTypeDescription
                });
            }
            if (options.Color)
            {
                // The color filter uses the Color type, which only the Cammra ACAPs in LpvAcapList
                // have a metadata key for.
                filterList.Add(new TagFilter(colors)
                {
                    Id = new Guid("3E8B5C1D-7A2F-4D6E-9B0C-8F1A2E3D4C04"),
                    FilterType = SearchFilterType.Color,
                    Name = Resources.LpvFilterColorName,
                    Description = Resources.LpvFilterColorDescription,
                    Watermark = Resources.LpvFilterColorWatermark,
                    DropDownButtonEnabled = true
                });
            }
            if (options.Brand)
            {
                filterList.Add(new TextSearchFilter
                {
                    Id = new Guid("3E8B5C1D-7A2F-4D6E-9B0C-8F1A2E3D4C05"),
                    FilterType = SearchFilterType.Brand,
                    Name = Resources.LpvFilterBrandName,
                    Description = Resources.LpvFilterBrandDescription,
                    Watermark = Resources.LpvFilterBrandWatermark
                });
            }
            if (options.Model)
            {
                filterList.Add(new TextSearchFilter
                {
                    Id = new Guid("3E8B5C1D-7A2F-4D6E-9B0C-8F1A2E3D4C06"),
                    FilterType = SearchFilterType.Model,
                    Name = Resources.LpvFilterModelName,
                    Description = Resources.LpvFilterModelDescription,
                    Watermark = Resources.LpvFilterModelWatermark
                });
            }
            if (options.Direction)
            {
                // Direction is the only filter here whose options give different text per data
                // source.
                filterList.Add(new TwoChoicesFilter(directionIn, directionOut)
                {
                    Id = new Guid("3E8B5C1D-7A2F-4D6E-9B0C-8F1A2E3D4C07"),
                    FilterType = SearchFilterType.Direction,
                    Name = Resources.LpvFilterDirectionName,
                    Description = Resources.LpvFilterDirectionDescription
                });
            }

            // Numbers follow the final position. With only country and brand enabled, the names
            // read "1. …" and "2. …", so a filter's number can change with the configuration while
            // its Id stays fixed.
            for (int i = 0; i < filterList.Count; i++)
            {
                filterList[i].Name = string.Format("{0}. {1}", i + 1, filterList[i].Name);
            }

            return filterList;
        }
    }
}
