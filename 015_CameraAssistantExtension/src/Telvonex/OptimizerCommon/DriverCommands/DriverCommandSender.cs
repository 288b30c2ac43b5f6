using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Network;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.DriverCommands
{
  /// <summary>
  /// Generic command sender.
  /// </summary>
  [Localizable(false)]
  public class DriverCommandSender : IDeviceDriver, ISendDriverCommands
  {
    /// <summary>
    /// Shared by every sender and incremented without locking, so ids only tag log lines;
    /// concurrent sends may get the same id.
    /// </summary>
    static int requestIdCounter;
    readonly FQID fqid;

    /// <summary>
    /// Create a new sender.
    /// </summary>
    /// <param name="cameraFqid">The FQID used for all commands.</param>
    public DriverCommandSender(FQID cameraFqid)
    {
      fqid = cameraFqid;
      LoggingEnabled = true;
      LoggingMaxResponseLength = 256;
    }

    /// <inheritdoc />
    public event SendCommandEventHandler OnSendDriverCommand;

    /// <inheritdoc />
    public FQID Fqid
    {
      get { return fqid; }
    }

    /// <summary>
    /// If true, all requests will be logged.
    /// </summary>
    public bool LoggingEnabled { get; set; }

    /// <summary>
    /// Set length for response logging. Only applies is LoggingEnabled is true.
    /// </summary>
    public int LoggingMaxResponseLength { get; set; }

    /// <summary>
    /// Get driver capabilities
    /// </summary>
    public DeviceDriverCapability Capabilities
    {
      get { return DeviceDriverCapability.None; }
    }
    
    /// <summary>
    /// Send a GET command using a path and a query.
    /// </summary>
    /// <param name="path">The path of the command.</param>
    /// <param name="query">The optional command query.</param>
    /// <param name="ct">An optional cancellation token to abort.</param>
    /// <returns>The response from the camera.</returns>
    /// <exception cref="OptimizerWebException">If path is a web API command with an error response.</exception>
    public async Task<string> SendGetCommandAsync(string path, string query, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
    {
      Stopwatch sw = new Stopwatch();
      sw.Start();

      // Each call builds its own service and registers for responses, so a reply only reaches a
      // sender while its call is still waiting.
      IDriverCommandService driverCommandService = new DriverCommandService();
      driverCommandService.AddSender(this);
      driverCommandService.Start();

      try
      {
        // Post-increment: the first request logged gets id 0.
        int requestId = requestIdCounter++;
        if (LoggingEnabled)
          Log.Debug(string.Format("[{0}]Sending GET command: {1}?{2}", requestId, path, query));

        using (var data = new AsyncRequestData())
        {
          // Raising the event runs the service handler added just above, which posts the command;
          // the request data travels as user data so the response can find this call.
          OnSendDriverCommand(this, new SendCommandEventArgs(fqid, Verb.GET, path, query, data));
          // Waits up to 30000 ms (30 s) for HandleResponse to fill the data, or until the token is
          // cancelled.
          string response = await data.GetResponseAsync(30000, ct);

          sw.Stop();
          LogResponse(requestId, response, sw.Elapsed);

          return response;
        }
      }
      finally
      {
        // Runs even on timeout or cancel, so the message receiver and the event subscription are
        // always released.
        driverCommandService.Stop();
      }
    }

    /// <summary>
    /// Send a POST command using a path and post data.
    /// </summary>
    /// <param name="path">The path of the command.</param>
    /// <param name="postData">The data to POST.</param>
    /// <param name="ct">An optional cancellation token to abort.</param>
    /// <returns>The response from the camera.</returns>
    /// <exception cref="OptimizerWebException">If path is a web API command with an error response.</exception>
    public async Task<string> SendPostCommandAsync(string path, string postData, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
    {
      Stopwatch sw = new Stopwatch();
      sw.Start();

      IDriverCommandService driverCommandService = new DriverCommandService();
      driverCommandService.AddSender(this);
      driverCommandService.Start();

      try
      {
        int requestId = requestIdCounter++;
        if (LoggingEnabled)
          Log.Debug(string.Format("[{0}]Sending POST command: {1}: {2}", requestId, path, postData.Replace('\n', ' ')));

        using (var data = new AsyncRequestData())
        {
          // For POST the post data goes in the parameters slot that GET uses for the query.
          OnSendDriverCommand(this, new SendCommandEventArgs(fqid, Verb.POST, path, postData, data));
          string response = await data.GetResponseAsync(30000, ct);

          sw.Stop();
          LogResponse(requestId, response, sw.Elapsed);

          return response;
        }
      }
      finally
      {
        driverCommandService.Stop();
      }
    }

    /// <summary>
    /// Not supported.
    /// </summary>
    public Task<string> SendPostCommandAsync(string path, string query, byte[] postData, string contentType, System.Threading.CancellationToken ct = default)
    {
      throw new NotImplementedException("Binary POST is not supported for Driver Commands");
    }

    /// <summary>
    /// Not supported.
    /// </summary>
    public Task<string> SendCustomCommandAsync(string path, string query, string postData, string method, string contentType = null, System.Threading.CancellationToken ct = default)
    {
      throw new NotImplementedException("Custom commands is not supported for Driver Commands");
    }

    /// <summary>
    /// Handle a response.
    /// </summary>
    /// <param name="response">The response.</param>
    public void HandleResponse(Response response)
    {
      // UserData is always the AsyncRequestData passed in by the send methods, so this cast relies
      // on every command carrying one.
      var data = (AsyncRequestData) response.UserData;
      data.SetResponse(response);
    }

    void LogResponse(int requestId, string response, TimeSpan duration)
    {
      if (!LoggingEnabled)
        return;

      if (string.IsNullOrEmpty(response))
      {
        response = "<empty>";
      }
      else
      {
        // Shorten the response.
        if (response.Length > LoggingMaxResponseLength)
        {
          // Keeps exactly LoggingMaxResponseLength characters, e.g. 256 of a 1000-character reply,
          // then marks it as cut.
          response = response.Substring(0, LoggingMaxResponseLength);
          response += "... [truncated]";
        }

        // Replace newlines with whitespaces.
        response = Regex.Replace(response, "\\s+", " ");
      }

      // Duration is rounded to whole milliseconds.
      Log.Debug(string.Format("[{0}]Response({1:0}ms): {2}", requestId, duration.TotalMilliseconds, response));
    }
  }
}
