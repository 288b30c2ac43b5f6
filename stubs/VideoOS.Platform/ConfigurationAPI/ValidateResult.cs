// Stand-in for the VMS SDK (VideoOS.*): the answer to validating or saving a configuration item. See the README.
namespace VideoOS.ConfigurationAPI
{
    public class ValidateResult
    {
        public bool ValidatedOk { get; set; }

        public ConfigurationItem ResultItem { get; set; }

        public ErrorResult[] ErrorResults { get; set; } = new ErrorResult[0];
    }
}
