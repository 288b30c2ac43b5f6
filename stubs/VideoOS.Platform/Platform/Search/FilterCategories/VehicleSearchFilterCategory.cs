// Stand-in for the VMS SDK (VideoOS.*): the Smart Client's own vehicle filters: its license plate filter and the values chosen for it. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;
using VideoOS.Platform.Search.FilterValues.Standard;

namespace VideoOS.Platform.Search.FilterCategories
{
    public class VehicleSearchFilterCategory : SearchFilterCategory
    {
        /// <summary>The Smart Client's license plate filter (one for all agents).</summary>
        public static SearchFilter LicensePlateFilter { get; } = new LicensePlateSearchFilter();

        public VehicleSearchFilterCategory()
            : base("Vehicle", new[] { LicensePlateFilter })
        {
        }

        public static IEnumerable<LicensePlateFilterValue> GetLicensePlateFilterValue(SearchCriteria searchCriteria)
        {
            return searchCriteria?.GetFilterValues(LicensePlateFilter).OfType<LicensePlateFilterValue>() ?? Enumerable.Empty<LicensePlateFilterValue>();
        }

        private class LicensePlateSearchFilter : SearchFilter
        {
            public LicensePlateSearchFilter()
            {
                Id = new Guid("5B5D1C0E-2E55-4C1B-9F9B-000000000001");
                Name = "License plate";
                UseInlineEdit = true;
            }

            public override FilterValueBase CreateValue() => new LicensePlateFilterValue();

            public override void ResetValue(FilterValueBase value) => ((LicensePlateFilterValue)value).LicensePlate = string.Empty;

            public override FilterConfigurationBase GetFilterConfiguration() => new TextBoxFilterConfiguration();
        }
    }
}
