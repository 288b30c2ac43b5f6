// Stand-in for the VMS SDK (VideoOS.*): the outcome of validating the properties a user entered for an access-control server. See the README.

namespace VideoOS.Platform.AccessControl.Plugin
{
    public class ACPropertyValidationResult
    {
        public ACPropertyValidationResult(bool isValid, string errorText = null)
        {
            IsValid = isValid;
            ErrorText = errorText;
        }

        public static ACPropertyValidationResult Success => new ACPropertyValidationResult(true);

        public bool IsValid { get; }
        public string ErrorText { get; }
    }
}
