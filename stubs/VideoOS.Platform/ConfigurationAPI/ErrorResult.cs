// Stand-in for the VMS SDK (VideoOS.*): one validation error of a configuration item. See the README.
namespace VideoOS.ConfigurationAPI
{
    public class ErrorResult
    {
        public string ErrorProperty { get; set; }

        public string ErrorText { get; set; }

        public string ErrorTextId { get; set; }
    }
}
