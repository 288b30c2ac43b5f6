using System.Collections.Generic;
using System.Drawing;
using PelreTro.Client;
using PelreTro.Utility;
using Xunit;

namespace Telvonex.Tests.Dewarp
{
    public class RenderingRulesTests
    {
        private static ResolutionService Service(bool dynamic)
        {
            var service = new ResolutionService { FieldOfViewMax = 180, FieldOfViewX = 90, EffectLevel = 1.0, DynamicResolutionEnabled = dynamic };
            service.Init(new Size(1920, 1080), new List<string> { "1920x1080", "1600x900", "1280x720", "1024x576", "800x450", "640x360" }, false);
            return service;
        }

        [Fact]
        public void ResolutionFollowsTheViewOnlyWhenDynamicResolutionIsOn()
        {
            // Width 400 at 90 of 180 degrees needs 800 pixels across, 450 high: 720 is the first kept
            // resolution above it (1600x900 and 1024x576 are dropped as too close to the one before).
            var dynamic = Service(true);
            dynamic.ViewResolution = new Size(400, 300);
            Assert.Equal(new Size(1280, 720), dynamic.OutPutResolutionDynamic);

            dynamic.ViewResolution = new Size(350, 200);
            Assert.Equal(new Size(800, 450), dynamic.OutPutResolutionDynamic);

            // A view that needs nearly the whole picture gets the camera's resolution.
            dynamic.ViewResolution = new Size(1000, 600);
            Assert.Equal(new Size(1920, 1080), dynamic.OutPutResolutionDynamic);

            var fixedResolution = Service(false);
            fixedResolution.ViewResolution = new Size(300, 200);
            Assert.Equal(new Size(1920, 1080), fixedResolution.OutPutResolutionDynamic);
        }

        [Fact]
        public void TimeAdjusterKeepsTheLastHundredSamplesAlsoAfterAClear()
        {
            var adjuster = new TimeAdjuster();
            for (long i = 1; i <= 105; i++)
            {
                adjuster.AddValue(i);
            }
            Assert.Equal(100, adjuster.Count);
            Assert.Equal(55.5, adjuster.GetOffset());

            adjuster.ClearSafe();
            Assert.Equal(0, adjuster.GetOffset());
            for (long i = 1; i <= 100; i++)
            {
                adjuster.AddValue(i);
            }
            adjuster.AddValue(1001);
            // The oldest sample (1) is the one replaced.
            Assert.Equal((5050 - 1 + 1001) / 100.0, adjuster.GetOffset());
            Assert.Equal(0, new TimeAdjuster { 7 }.StdDev());
            Assert.Equal(1.0, new TimeAdjuster { 1, 3 }.StdDev());
        }
    }
}
