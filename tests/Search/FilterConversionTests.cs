using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Lpv;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;
using Xunit;

namespace Telvonex.Tests.Search
{
    /// <summary>
    /// The values chosen in the search filters become the texts the searches look for in each ACAP's
    /// metadata.
    /// </summary>
    public class FilterConversionTests
    {
        private readonly FilterService filterService = new FilterService();

        [Fact]
        public void ChosenValuesBecomeTheTextsEachAcapWrites()
        {
            var towards = new FilterOption(Guid.NewGuid(), "Towards", new FilterValueWrapper(new Dictionary<DataSourceType, string>
            {
                { DataSourceType.Lpr, "in" }, { DataSourceType.Vaxtor, "closer" }
            }));
            var direction = new TwoChoicesFilter(towards, new FilterOption(Guid.NewGuid(), "Away")) { FilterType = SearchFilterType.Direction };
            var country = new TagFilter(CountryList.GetList().Select(c => (FilterOption)new StringFilterOption(c.Id, c.ToString(), c.Code)).ToList()) { FilterType = SearchFilterType.Country };
            var vehicle = new SelectionFilter(new List<FilterOption> { new FilterOption(Guid.NewGuid(), "Vehicle") }) { FilterType = SearchFilterType.ObjectType };
            var plate = new TextSearchFilter { FilterType = SearchFilterType.LicensePlate };

            var criteria = new SearchCriteria();
            criteria.SetFilterValues(direction, new[] { Selected(towards.Id) });
            criteria.SetFilterValues(country, new[] { Selected(CountryList.GetList().Where(c => c.Code == "SE" || c.Code == "NO").Select(c => c.Id).ToArray()) });
            criteria.SetFilterValues(vehicle, new[] { Selected(VehicleOptionId(vehicle)) });
            criteria.SetFilterValues(plate, new[] { new StringFilterValue { Text = " ABC " }, new StringFilterValue { Text = "" } });

            Assert.Equal(new[] { "in" }, filterService.GetFilterStringValues(criteria, direction, AcapType.FfGroup));
            Assert.Equal(new[] { "closer" }, filterService.GetFilterStringValues(criteria, direction, AcapType.Vaxtor));
            Assert.Equal(new[] { "NO", "SE" }, filterService.GetFilterStringValues(criteria, country, AcapType.Alpv).OrderBy(c => c));
            Assert.Equal(new[] { "Vehicle" }, filterService.GetFilterStringValues(criteria, vehicle, AcapType.ListValue));
            Assert.Equal(new[] { "ABC" }, filterService.GetFilterStringValues(criteria, plate, AcapType.FfGroupCammra));

            // Choosing both directions is no limit; an ACAP without a key for a filter can't answer it.
            criteria.SetFilterValues(direction, new[] { Selected(towards.Id, Guid.NewGuid()) });
            Assert.Empty(filterService.GetFilterStringValues(criteria, direction, AcapType.FfGroup));
            var alpv = LpvAcapList.GetList().Single(a => a.AcapType == AcapType.Alpv);
            Assert.True(filterService.IsAcapCompatible(alpv, new List<CustomSearchFilter> { direction, country }));
            Assert.False(filterService.IsAcapCompatible(alpv, new List<CustomSearchFilter> { direction, new TextSearchFilter { FilterType = SearchFilterType.Brand } }));
        }

        private static Guid VehicleOptionId(SearchFilter filter) =>
            ((VideoOS.Platform.Search.FilterConfigurations.ListSelectionFilterConfiguration)filter.GetFilterConfiguration()).Items.Keys.Single();

        private static SelectionFilterValue Selected(params Guid[] ids)
        {
            var value = new SelectionFilterValue();
            value.SetSelectedIds(ids);
            return value;
        }
    }
}
