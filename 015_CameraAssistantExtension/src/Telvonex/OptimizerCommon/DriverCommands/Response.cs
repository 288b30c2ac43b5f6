using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.DriverCommands
{
  /// <summary>
  /// Response holder from a driver command.
  /// </summary>
  public class Response
  {
    /// <summary>
    /// Create a new response.
    /// </summary>
    /// <param name="message">The message received from Driver Commands.</param>
    /// <param name="status">The status of the response.</param>
    /// <param name="context">The context of the original request.</param>
    public Response(string message, ResponseStatus status, CommandContext context)
    {
      Message = message;
      Status = status;
      // The context must not be null; the id, request info and user data are copied from it.
      CameraId = context.CameraId;
      RequestInfo = context.RequestInfo;
      UserData = context.UserData;
    }

    /// <summary>
    /// Gets the id of the device issuing this response.
    /// </summary>
    public FQID CameraId { get; private set; }

    /// <summary>
    /// Gets the response message.
    /// </summary>
    public string Message { get; private set; }

    /// <summary>
    /// Gets the response status.
    /// </summary>
    public ResponseStatus Status { get; private set; }

    /// <summary>
    /// Gets info about the original request.
    /// </summary>
    public string RequestInfo { get; private set; }

    /// <summary>
    /// Gets the optional user data.
    /// </summary>
    public object UserData { get; private set; }

    /// <summary>
    /// If true, the response status is not good. However, since EMPTY is not an expected message it is not considered to
    /// be an error.
    /// </summary>
    public bool IsError
    {
      // Every status except Success and Empty counts as an error.
      get
      {
        if (Status == ResponseStatus.Success || Status == ResponseStatus.Empty)
          return false;
        else
          return true;
      }
    }  
  }
}
