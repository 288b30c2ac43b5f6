/*
 * Registers the editor for ColorFilterConfiguration. GenerateSearchFilterEditControl wraps each
 * configuration it is given in a ColorFilterSelectionWrapper. Id, Name and FilterConfigurationType
 * identify the plug-in and the configuration type it serves.
 */
using System;
using System.ComponentModel;
using Telvonex.SearchAgents.Filters;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.UI
{
    /// <summary>
    /// Edits the colour filters (ColorFilterConfiguration) with the colour check boxes.
    /// </summary>
    public class ColorFilterUserControlPlugin : SearchUserControlsPlugin
    {
        public override Guid Id { get; } = new Guid("9E3C0B6A-4D2F-4E1B-8A7C-5F6D3E2B1A03");

        [Localizable(false)]
        public override string Name { get; } = "ColorFilterUserControlPlugin";

        public override Type FilterConfigurationType => typeof(ColorFilterConfiguration);

        public override SearchFilterEditControl GenerateSearchFilterEditControl(FilterConfigurationBase filterConfiguration)
        {
            // The cast throws InvalidCastException if any other configuration type is passed in.
            return new ColorFilterSelectionWrapper((ColorFilterConfiguration)filterConfiguration);
        }
    }
}
