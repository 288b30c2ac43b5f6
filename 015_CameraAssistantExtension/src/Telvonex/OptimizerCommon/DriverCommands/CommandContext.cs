/*
 * Bundles what travels with a driver command: the target camera's FQID, the handler that sends it,
 * a request string and arbitrary caller data. All of these are set once in the constructor because
 * the setters are private.
 */
namespace Telvonex.OptimizerCommon.DriverCommands
{
    public class CommandContext
    {
        public CommandContext(VideoOS.Platform.FQID cameraId, ISendDriverCommands handler, string requestInfo, object userData)
        {
            CameraId = cameraId;
            Handler = handler;
            RequestInfo = requestInfo;
            UserData = userData;
        }

        public VideoOS.Platform.FQID CameraId { get; private set; }
        public ISendDriverCommands Handler { get; private set; }
        public string RequestInfo { get; private set; }
        public object UserData { get; private set; }
    }
}
