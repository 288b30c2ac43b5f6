using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.SearchAgents;
using Telvonex.SearchAgents.Container;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.ForensicSearch;
using Telvonex.SearchAgents.Lpv;
using Telvonex.SearchAgents.SpeedSearch;
using Telvonex.SearchAgents.UI;
using VideoOS.Platform;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;
using VideoOS.Platform.Search.FilterValues.Standard;
using Xunit;

namespace Telvonex.Tests.Search
{
    /// <summary>
    /// Each search agent through its search definition, as the Smart Client runs it, on the recorded
    /// metadata of the stand-in site (stubs/site/metadata).
    /// </summary>
    [Collection("VideoOS site")]
    public class SearchAgentTests
    {
        private static readonly DateTime Noon = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);
        private readonly Item entranceCamera;
        private readonly Item parkingCamera;

        public SearchAgentTests()
        {
            SiteFile.Load(SiteFile.DefaultPath());
            entranceCamera = SiteFile.Current.FindByName("Entrance camera");
            parkingCamera = SiteFile.Current.FindByName("Parking camera");
        }

        [Fact]
        public void VehicleSearchFindsEachCarOnceAtItsFirstReadAndItsFiltersExcludeOthers()
        {
            var agent = new LpvSearchAgentPlugin();
            agent.Init();

            var all = Search(agent, Noon, Noon.AddMinutes(10), entranceCamera, parkingCamera);
            Assert.Equal(new[] { "ABC123", "XYZ789", "PARK42" }, all.OrderBy(r => r.TriggerTime).Select(r => r.Title));
            var abc = all.Single(r => r.Title == "ABC123");
            Assert.Equal(Noon.AddSeconds(10), abc.TriggerTime);
            Assert.Same(entranceCamera, abc.Item);
            Assert.Contains("Vehicle brand: Volvo", Properties(abc));

            var plate = Search(agent, Noon, Noon.AddMinutes(10), new[] { entranceCamera },
                (VehicleSearchFilterCategory.LicensePlateFilter, new LicensePlateFilterValue { LicensePlate = "abc" }));
            Assert.Equal("ABC123", Assert.Single(plate).Title);

            var country = agent.SearchFilterCategory.SearchFilters.Single(f => f.Name.EndsWith("Country"));
            var notSweden = Search(agent, Noon, Noon.AddMinutes(10), new[] { entranceCamera, parkingCamera },
                (VehicleSearchFilterCategory.LicensePlateFilter, new LicensePlateFilterValue { LicensePlate = "ABC" }),
                (country, Selection(country, "Germany (DE)")));
            Assert.Empty(notSweden);

            // Vaxtor writes the direction its own way.
            var direction = agent.SearchFilterCategory.SearchFilters.Single(f => f.Name.EndsWith("Direction"));
            var towards = Search(agent, Noon, Noon.AddMinutes(10), new[] { entranceCamera, parkingCamera }, (direction, Selection(direction, "Towards")));
            Assert.Equal(new[] { "ABC123", "PARK42" }, towards.OrderBy(r => r.TriggerTime).Select(r => r.Title));

            Assert.Empty(Search(agent, Noon.AddMinutes(2), Noon.AddMinutes(4), entranceCamera));
        }

        [Fact]
        public void ContainerSearchFindsTheContainersAndItsFiltersExcludeOthers()
        {
            var agent = new ContainerSearchAgentPlugin();
            agent.Init();

            var all = Search(agent, Noon, Noon.AddMinutes(10), entranceCamera);
            Assert.Equal(new[] { "MSCU1234565", "TGHU7654321" }, all.OrderBy(r => r.TriggerTime).Select(r => r.Title));
            Assert.Equal(Noon.AddMinutes(2), all.Single(r => r.Title == "MSCU1234565").TriggerTime);

            var owner = agent.SearchFilterCategory.SearchFilters.Single(f => f.Name.EndsWith("Container owner"));
            var validation = agent.SearchFilterCategory.SearchFilters.Single(f => f.Name.EndsWith("Container ID validation"));
            var msc = Search(agent, Noon, Noon.AddMinutes(10), new[] { entranceCamera }, (owner, new StringFilterValue { Text = "msc" }));
            Assert.Equal("MSCU1234565", Assert.Single(msc).Title);
            var invalid = Search(agent, Noon, Noon.AddMinutes(10), new[] { entranceCamera }, (validation, Selection(validation, "Not valid. Please use the following format: UUU9999999, UUUU999999, 9999999999999999999999")));
            Assert.Equal("TGHU7654321", Assert.Single(invalid).Title);
        }

        [Fact]
        public void ForensicSearchFindsTheTrackedObjectsAndItsFiltersExcludeOthers()
        {
            var agent = new ForensicSearchAgentPlugin();
            agent.Init();
            var filters = agent.SearchFilterCategory.SearchFilters;
            SearchFilter Filter(string name) => filters.Single(f => f.Name.EndsWith(". " + name));

            string car = ObjectClassType.Car.AsDisplayString() + " (ABC123)";
            string person = ObjectClassType.Human.AsDisplayString() + " (#8)";
            string truck = ObjectClassType.Truck.AsDisplayString() + " (#3)";

            var all = Search(agent, Noon, Noon.AddMinutes(10), entranceCamera, parkingCamera);
            Assert.Equal(new[] { car, person, truck }.OrderBy(t => t), all.Select(r => r.Title).OrderBy(t => t));
            var carResult = all.Single(r => r.Title == car);
            Assert.Equal(Noon.AddMinutes(4), carResult.BeginTime);
            Assert.Contains("Color: " + KnownColor.Red.AsDisplayString(), Properties(carResult));
            Assert.Contains("License plate: ABC123 (SE)", Properties(carResult));

            var red = Search(agent, Noon, Noon.AddMinutes(10), new[] { entranceCamera, parkingCamera }, (Filter("Color"), Selection(Filter("Color"), "Red")));
            Assert.Equal(car, Assert.Single(red).Title);
            var blueTop = Search(agent, Noon, Noon.AddMinutes(10), new[] { entranceCamera }, (Filter("Clothing color (upper body)"), Selection(Filter("Clothing color (upper body)"), "Blue")));
            Assert.Equal(person, Assert.Single(blueTop).Title);
            var up = Search(agent, Noon, Noon.AddMinutes(10), new[] { entranceCamera, parkingCamera }, (Filter("Direction"), Selection(Filter("Direction"), "Up")));
            Assert.Equal(truck, Assert.Single(up).Title);
            var vehiclesOnTheRight = Search(agent, Noon, Noon.AddMinutes(10), new[] { entranceCamera, parkingCamera },
                (Filter("Object type"), Selection(Filter("Object type"), "Vehicle")), (Filter("Group"), new StringFilterValue { Text = "0.75,0,1,1" }));
            Assert.Equal(car, Assert.Single(vehiclesOnTheRight).Title);
        }

        [Fact]
        public void SpeedSearchFindsTheZoneExitsAndItsSpeedRangeExcludesFasterOnes()
        {
            var agent = new ZoneSpeedSearchAgentPlugin();
            agent.Init();

            var all = Search(agent, Noon, Noon.AddMinutes(10), entranceCamera);
            Assert.Equal(2, all.Count);
            var unit = RegionInfo.CurrentRegion.IsMetric ? "km/h" : "mph";
            Assert.Equal(Noon.AddMinutes(3), all.Single(r => r.Title.EndsWith("(Gate)")).TriggerTime);

            // Up to 10 m/s in the regional unit: the car at 15.3 m/s in the Gate zone is left out.
            double limit = RegionInfo.CurrentRegion.IsMetric ? 36 : 22.4;
            var speed = agent.SearchFilterCategory.SearchFilters.Single(f => f.Name.Contains("Max (" + unit + ")"));
            var slow = Search(agent, Noon, Noon.AddMinutes(10), new[] { entranceCamera }, (speed, new DoubleRangeFilterValue { Low = 0, High = limit }));
            Assert.EndsWith("(Yard)", Assert.Single(slow).Title);
        }

        private static FilterValueBase Selection(SearchFilter filter, params string[] options)
        {
            var value = (SelectionFilterValue)filter.CreateValue();
            var ids = new Dictionary<string, Guid>();
            switch (filter.GetFilterConfiguration())
            {
                case ListSelectionFilterConfiguration list:
                    ids = list.Items.ToDictionary(i => i.Value, i => i.Key);
                    break;
                case TagFilterConfiguration tags:
                    ids = tags.Items.ToDictionary(o => o.Description, o => o.Id);
                    break;
                case ColorFilterConfiguration colors:
                    ids = colors.Options.ToDictionary(o => o.Description, o => o.Id);
                    break;
            }
            value.SetSelectedIds(options.Select(o => ids[o]));
            return value;
        }

        private static List<string> Properties(SearchResultData result) =>
            result.GetCachedPropertiesAsync(CancellationToken.None).Result.Select(p => p.Title.TrimEnd(':') + ": " + p.Value).ToList();

        private static List<SearchResultData> Search(SearchAgentPlugin agent, DateTime from, DateTime to, params Item[] cameras) =>
            Search(agent, from, to, cameras, new (SearchFilter, FilterValueBase)[0]);

        private static List<SearchResultData> Search(SearchAgentPlugin agent, DateTime from, DateTime to, Item[] cameras, params (SearchFilter Filter, FilterValueBase Value)[] values)
        {
            var definition = agent.CreateSearchDefinition(new SearchScope(from, to, cameras));
            foreach (var filter in values.GroupBy(v => v.Filter))
            {
                definition.SearchCriteria.SetFilterValues(filter.Key, filter.Select(v => v.Value));
            }
            var results = new List<SearchResultData>();
            var errors = new List<string>();
            definition.SearchResultsReady += (s, e) => results.AddRange(e.Results);
            definition.ErrorOccurred += (s, e) => errors.Add(e.Error.Message);
            definition.StartSearch(Guid.NewGuid(), CancellationToken.None);
            definition.Close();
            Assert.Empty(errors);
            return results;
        }
    }
}
