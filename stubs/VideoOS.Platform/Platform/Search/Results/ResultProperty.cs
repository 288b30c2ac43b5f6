// Stand-in for the VMS SDK (VideoOS.*): one named value the Smart Client shows for a search result. See the README.
namespace VideoOS.Platform.Search.Results
{
    public class ResultProperty
    {
        public ResultProperty(string title, string value)
        {
            Title = title;
            Value = value;
        }

        public string Title { get; }
        public string Value { get; }
    }
}
