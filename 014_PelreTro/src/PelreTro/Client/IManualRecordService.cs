using VideoOS.Platform.SDK.Proxy.RecorderServices;

namespace PelreTro.Client
{
    /// <summary>
    /// Starts, stops and checks manual recording of the view item's camera on its recording server.
    /// </summary>
    internal interface IManualRecordService
    {
        bool LastRecordingState { get; set; }
        bool IsConnected { get; }

        bool IsManualRecordingActive();
        ManualRecordingResult StartManualRecord();
        ManualRecordingResult StopManualRecord();
    }
}
