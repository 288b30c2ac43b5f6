/*
 * Registers the sector editor: for a SectorFilterConfiguration, GenerateSearchFilterEditControl
 * builds a SectorFilterEditControl from its scale and step.
 */
using System;
using System.ComponentModel;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.UI
{
    /// <summary>
    /// Edits the sector filters (SectorFilterConfiguration), e.g. the time of day.
    /// </summary>
    public class SectorFilterUserControlPlugin : SearchUserControlsPlugin
    {
        public override Guid Id { get; } = new Guid("9E3C0B6A-4D2F-4E1B-8A7C-5F6D3E2B1A02");

        [Localizable(false)]
        public override string Name { get; } = "SectorFilterUserControlPlugin";

        public override Type FilterConfigurationType => typeof(SectorFilterConfiguration);

        public override SearchFilterEditControl GenerateSearchFilterEditControl(FilterConfigurationBase filterConfiguration)
        {
            // The cast throws InvalidCastException for any other configuration type.
            return new SectorFilterEditControl((SectorFilterConfiguration)filterConfiguration);
        }
    }
}
