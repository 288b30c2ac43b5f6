// Stand-in for the VMS SDK (VideoOS.*): the base of a plug-in that edits the filters of one configuration type (its edit control is shown for each such filter). See the README.
using System;
using VideoOS.Platform.Search.FilterConfigurations;

namespace VideoOS.Platform.Search
{
    public abstract class SearchUserControlsPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }

        /// <summary>The filter configuration type whose filters this plug-in edits.</summary>
        public abstract Type FilterConfigurationType { get; }

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }

        public abstract SearchFilterEditControl GenerateSearchFilterEditControl(FilterConfigurationBase filterConfiguration);
    }
}
