using System.Collections.Generic;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// The colours a colour filter offers (edited by the colour filter control).
    /// </summary>
    public class ColorFilterConfiguration : FilterConfigurationBase
    {
        public ColorFilterConfiguration(List<FilterOption> options)
        {
            Options = options;
        }

        public List<FilterOption> Options { get; }
    }
}
