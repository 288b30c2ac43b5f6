// Stand-in for the VMS SDK (VideoOS.*): a filter edited in a text box. See the README.
namespace VideoOS.Platform.Search.FilterConfigurations
{
    public class TextBoxFilterConfiguration : FilterConfigurationBase
    {
        public string Watermark { get; set; }
    }
}
