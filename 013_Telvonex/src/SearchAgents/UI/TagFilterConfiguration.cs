/*
 * Holds the options, watermark and drop-down button flag for a tag filter.
 */
using System.Collections.Generic;
using Telvonex.SearchAgents.Filters;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.UI
{
    public class TagFilterConfiguration : FilterConfigurationBase
    {
        /// <summary>
        /// Starts empty, so the parameterless constructor never leaves Items null.
        /// </summary>
        public List<FilterOption> Items { get; private set; } = new List<FilterOption>();

        public TagFilterConfiguration()
        {
        }

        public TagFilterConfiguration(List<FilterOption> items)
        {
            // Keeps the caller's list itself, so a null argument makes Items null.
            this.Items = items;
        }

        public string Watermark { get; set; }
        public bool DropDownButtonEnabled { get; set; }
    }
}
