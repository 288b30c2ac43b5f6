using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.DriverCommands
{
  /// <summary>
  /// Event arguments for driver commands.
  /// </summary>
  public class SendCommandEventArgs
  {
    /// <summary>
    /// Create a new set of arguments.
    /// </summary>
    /// <param name="cameraId">The camera to send the command to.</param>
    /// <param name="verb">GET or POST</param>
    /// <param name="command">The command path.</param>
    /// <param name="parameters">The command query or post data.</param>
    /// <param name="userData">An optional user data.</param>
    public SendCommandEventArgs(FQID cameraId, Verb verb, string command, string parameters, object userData = null)
    {
      // Command holds only the path; the service adds the verb prefix when it builds the driver
      // command.
      CameraId = cameraId;
      Verb = verb;
      Command = command;
      // Query for GET, body for POST; POST bodies are re-encoded before sending.
      Parameters = parameters;
      UserData = userData;
    }

    /// <summary>
    /// Gets the camera master id.
    /// </summary>
    public FQID CameraId { get; private set; }

    /// <summary>
    /// Gets the verb, GET or POST.
    /// </summary>
    public Verb Verb { get; private set; }

    /// <summary>
    /// Gets the device command.
    /// </summary>
    public string Command { get; private set; }

    /// <summary>
    /// Gets the device parameters.
    /// </summary>
    public string Parameters { get; private set; }

    /// <summary>
    /// Gets an optional user data object.
    /// </summary>
    public object UserData { get; private set; }
  }
}
