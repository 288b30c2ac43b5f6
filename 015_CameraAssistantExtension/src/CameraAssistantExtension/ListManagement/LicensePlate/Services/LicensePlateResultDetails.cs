namespace CameraAssistantExtension.ListManagement.LicensePlate.Services
{
    /// <summary>
    /// Contains extra detail where needed for result of license plate sync to device
    /// </summary>
    internal class LicensePlateResultDetails: IResultDetails
    {
        /// <summary>
        /// The text defaults to an empty string rather than null, so readers of DetailsText never
        /// need a null check when no detail is given.
        /// </summary>
        public LicensePlateResultDetails(LicensePlateDeviceErrorType type, string text = "")
        {
            Type = type;
            // DetailsText is set only here, so the result stays unchanged after construction.
            DetailsText = text;
        }

        /// <summary>
        /// The type of the response, represents either a Success or some sort of Exception
        /// </summary>
        public LicensePlateDeviceErrorType Type { get; }

        /// <summary>
        /// Optional text with further details about the result
        /// </summary>
        public string DetailsText { get; }
    }
}
