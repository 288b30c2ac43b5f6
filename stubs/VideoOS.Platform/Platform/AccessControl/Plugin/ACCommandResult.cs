// Stand-in for the VMS SDK (VideoOS.*): the outcome of a command, with the error text when it failed. See the README.

namespace VideoOS.Platform.AccessControl.Plugin
{
    public class ACCommandResult
    {
        public ACCommandResult(bool success, string errorText = null)
        {
            Success = success;
            ErrorText = errorText;
        }

        public bool Success { get; }
        public string ErrorText { get; }
    }
}
