/*
 * Immutable outcome of an install test: a success flag plus a message that defaults to an empty
 * string.
 */
namespace CameraAssistantExtension.OperatorControls.Services
{
    public class InstallTestResult
    {
        public InstallTestResult(bool success, string message = "")
        {
            Success = success;
            Message = message;
        }

        public bool Success { get; }

        public string Message { get; }
    }
}
