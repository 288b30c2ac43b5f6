namespace CameraAssistantExtension.Speaker.Pro.Services.ServerManagement
{
    /// <summary>
    /// Outcome of one connection attempt to the Audio Manager Pro server: connected, refused by
    /// the user, or to be tried again with the server certificate's key the user accepted.
    /// </summary>
    internal class AampConnectionResult
    {
        private AampConnectionResult(bool succeeded, bool shouldRetry, string newPublicKey)
        {
            Succeeded = succeeded;
            ShouldRetry = shouldRetry;
            NewPublicKey = newPublicKey;
        }

        public bool Succeeded { get; }

        public bool ShouldRetry { get; }

        public string NewPublicKey { get; }

        public static AampConnectionResult Success() => new AampConnectionResult(true, false, null);

        public static AampConnectionResult Rejected() => new AampConnectionResult(false, false, null);

        public static AampConnectionResult RetryWithPublicKey(string publicKey) => new AampConnectionResult(false, true, publicKey);
    }
}
