namespace Telvonex.MipSdkExtensions.Definitions.Security
{
    /// <summary>
    /// Lets the process that starts the helper check that the helper on the other end of the IPC
    /// channel runs as the same user.
    /// </summary>
    public interface IChallengeResponseService
    {
        SecurityChallenge CreateChallenge();

        SecurityResponse CreateResponse(SecurityChallenge challenge);

        /// <summary>
        /// Throws SecurityException when the response does not answer the challenge.
        /// </summary>
        void VerifyResponse(SecurityChallenge challenge, SecurityResponse response);
    }
}
