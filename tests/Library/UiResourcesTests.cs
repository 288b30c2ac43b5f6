using System.Drawing;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Util;
using Xunit;
using Resources = Telvonex.OptimizerCommon.Properties.Resources;

namespace Telvonex.Tests.Library
{
    /// <summary>
    /// The library's three resource sets load under Mono by the names their readers ask for.
    /// </summary>
    public class UiResourcesTests
    {
        [Fact]
        public void PropertiesResourcesGiveStringsFormatsAndImages()
        {
            Assert.Equal("Item 2 of 5", string.Format(Resources.VideoSearchItemHeaderText, 2, 5));
            Assert.False(string.IsNullOrEmpty(Resources.ReportCameraField));
            Assert.Equal(new Size(16, 16), Resources.Optimizer_16x16.Size);
            Assert.Equal(new Size(32, 32), Resources.Optimizer_32x32.Size);
            using (var icon = Resources.Optimizer.ToBitmap())
            {
                Assert.Equal(16, icon.Width);
            }
        }

        [Fact]
        public void ResourcesCommonGivesItsStrings()
        {
            Assert.False(string.IsNullOrEmpty(ResourcesCommon.ClassTypeHuman));
            Assert.Equal(Resources.ReportCameraField, ResourcesCommon.ReportCameraField);
        }

        [Fact]
        public void ControlIconsLoadThroughOptimizerCommonResource()
        {
            var icons = new OptimizerCommonResource("UI.Controls.Icons");

            Assert.Equal(new Size(16, 16), icons.GetImage("Check_16x16").Size);
            Assert.NotNull(icons.GetImage("RoundedCorner"));
        }
    }
}
