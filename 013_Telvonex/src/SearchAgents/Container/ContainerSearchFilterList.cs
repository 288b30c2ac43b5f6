/*
 * Builds the container search filters the user can fill in, choosing which ones appear from the
 * stored metadata search configuration. The list is built on the first call and kept in a static
 * field. The configuration loaded at that time therefore decides the filters for the rest of the
 * process, and later calls return the same list object. Each enabled filter gets a fixed Guid and
 * a display name, and the names are then numbered in order. Both the plugin's filter category and
 * each search read this list.
 */
using Telvonex.OptimizerCommon.Persistence.Stores.MetadataSearchConfig;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Telvonex.SearchAgents.Container
{
    [Localizable(false)]
    internal class ContainerSearchFilterList
    {
        /// <summary>
        /// Cache filled on the first call; null until then.
        /// </summary>
        private static List<CustomSearchFilter> filterList;

        public static List<CustomSearchFilter> GetList()
        {
            if (filterList != null)
            {
                // Returning early also keeps the numbering below from being applied a second time.
                return filterList;
            }

            // Load current configuration
            MetadataSearchConfiguration searchConfig = new MetadataSearchConfigurationService().Load();

            // Create Select options for the Container Validation FIELD
            List<FilterOption> validationOptions = new List<FilterOption>
            {
                new StringFilterOption(
                    new Guid("7B50632A-ECC3-431D-98CC-2D8994931746"),
                    Resources.ContainerValidation1,
                    1.ToString()),
                new StringFilterOption(
                    new Guid("D3C291C3-53FB-42F3-A7B3-802243A36E32"),
                    Resources.ContainerValidation2,
                    2.ToString()),
                new StringFilterOption(
                    new Guid("6EA9D7C3-870D-4313-91BB-6F0C0C40C76A"),
                    Resources.ContainerValidation3,
                    3.ToString())
            };

            // Create select options for the Container City Country FIELD
            List<StringFilterOption> containerCityCountryOptions =
                CountryList.GetList().Select(c => new StringFilterOption(c.Id, c.ToString(), c.Code)).ToList();

            // Filters are added in a fixed order, and that order decides their numbers.
            filterList = new List<CustomSearchFilter>();

            // Code
            if (searchConfig.ContainerSearchOptions.ContainerCode)
            {
                // Text filters leave value matching to the search, which compares partially and
                // ignores case.
                filterList.Add(new TextSearchFilter
                {
                    Id = new Guid("69EB2A50-8A13-46F6-A176-7321D29EE0DF"),
                    FilterType = SearchFilterType.ContainerCode,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.ContainerCode, null),
                    Description = Resources.FieldDescriptionContainerCode
                });
            }
            // Owner 
            if (searchConfig.ContainerSearchOptions.ContainerOwner)
            {
                filterList.Add(new TextSearchFilter
                {
                    Id = new Guid("4067B8F0-095C-4BEA-9A96-996CC95AF42B"),
                    FilterType = SearchFilterType.Owner,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.Owner, null),
                    Description = Resources.FieldDescriptionContainerOwner
                });
            }
            // Owner Code 
            if (searchConfig.ContainerSearchOptions.ContainerOwnerCode)
            {
                filterList.Add(new TextSearchFilter
                {
                    Id = new Guid("1AF19148-758F-42F0-802F-17A82FA47505"),
                    FilterType = SearchFilterType.OwnerCode,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.OwnerCode, null),
                    Description = Resources.FieldDescriptionContainerOwnerCode
                });
            }
            // Size 
            if (searchConfig.ContainerSearchOptions.ContainerSize)
            {
                filterList.Add(new TextSearchFilter
                {
                    Id = new Guid("1689AFC8-9923-4A74-8122-75B2371B8F3F"),
                    FilterType = SearchFilterType.Size,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.Size, null),
                    Description = Resources.FieldDescriptionContainerSize
                });
            }
            // SizeCode 
            if (searchConfig.ContainerSearchOptions.ContainerSizeCode)
            {
                filterList.Add(new TextSearchFilter
                {
                    Id = new Guid("50F7A8A5-A7EE-47CE-801A-E25705CDCEFC"),
                    FilterType = SearchFilterType.SizeCode,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.SizeCode, null),
                    Description = Resources.FieldDescriptionContainerSizeCode
                });
            }
            // City Code 
            if (searchConfig.ContainerSearchOptions.ContainerOrigin)
            {
                // The origin option in the configuration controls this free-text CityCountry
                // filter.
                filterList.Add(new TextSearchFilter
                {
                    Id = new Guid("961D06DC-58B3-4911-993A-2EE315E4A775"),
                    FilterType = SearchFilterType.CityCountry,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.CityCountry, null),
                    Description = Resources.FieldDescriptionContainerCity
                });
            }
            // Validation Code 
            if (searchConfig.ContainerSearchOptions.ContainerValidation)
            {
                // Validation is a choice among the three options above, all selected by default.
                // Their values 1 to 3 must match the keys of the validation table in
                // ContainerAcapList.
                filterList.Add(new SelectionFilter(validationOptions)
                {
                    Id = new Guid("B03F3564-D674-4D69-AC21-2B5810DDDA80"),
                    FilterType = SearchFilterType.Validation,
                    Name = SearchFilterTypeDescription.AsDisplayString(SearchFilterType.Validation, null),
                    Description = Resources.FieldDescriptionContainerValidation,
                    DefaultSelection = validationOptions
                });
            }

            // Add the numerical order for each filter name.
            for (int i = 0; i < filterList.Count(); i++)
            {
                // Prefixes each name with its position. For example, with only Code and Validation
                // enabled, the names become "1. " and "2. " followed by their display strings, so
                // they differ even if two display strings are equal.
                filterList[i].Name = string.Format("{0}. {1}", i + 1, (filterList[i].Name));
            }

            // Returns the cached list itself, so a change made by one caller is seen by every
            // later caller.
            return filterList;
        }
    }
}
