namespace Telvonex.MipSdkExtensions.Definitions
{
    /// <summary>
    /// What Telvonex.MipSdkExtensions.exe and the process that starts it agree on: the line the
    /// helper writes once its channel listens, and its exit codes (failures are negative).
    /// </summary>
    public static class Constants
    {
        public const string CommunicationsStartedMessage = "MIP SDK Extensions communication started";

        public const int ExitCodeSuccess = 0;
        public const int ExitCodeError = -1;
        public const int ExitCodeArgumentError = -2;
    }
}
