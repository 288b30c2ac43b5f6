using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.DriverCommands
{
  /// <summary>
  /// Class to handle sending and receiving data to/from Driver Commands.
  /// </summary>
  [Localizable(false)]
  public class DriverCommandService : IDriverCommandService
  {
    object responseReceiver;
    /// <summary>
    /// Matches "ERROR: &lt;signed integer&gt;:&lt;text&gt;"; group 1 is the code, group 2 the
    /// description.
    /// </summary>
    readonly Regex genericErrorRegex = new Regex("ERROR: (-?\\d+):(.+)", RegexOptions.Compiled);
    readonly object senderListLock = new object();
    readonly List<ISendDriverCommands> senderList = new List<ISendDriverCommands>();

    /// <summary>
    /// Creates a new instance of the class.
    /// </summary>
    public DriverCommandService() { }

    /// <summary>
    /// Start handling responses from the Driver Command.
    /// </summary>
    public void Start()
    {
      // Every instance listens for all driver responses; ReceiveResponse filters out those not
      // meant for its own senders.
      responseReceiver = EnvironmentManager.Instance.RegisterReceiver(ReceiveResponse, new MessageIdFilter("Control.DriverResponse"));
    }

    /// <summary>
    /// Stop handling responses from the Driver Command.
    /// </summary>
    public void Stop()
    {
      lock (senderListLock)
      {
        // RemoveSender locks again; that is fine because C# locks are re-entrant on the same
        // thread.
        while (senderList.Count > 0)
          RemoveSender(senderList.First());
      }

      // Unregister after the senders are gone so no late response is handed to a sender being torn
      // down.
      EnvironmentManager.Instance.UnRegisterReceiver(responseReceiver);
      responseReceiver = null;
    }

    /// <summary>
    /// Adds a driver command client for valid callbacks.
    /// </summary>
    /// <param name="sender">An object implementing IDriverCommands.</param>
    public void AddSender(ISendDriverCommands sender)
    {
      lock (senderListLock)
      {
        senderList.Add(sender);
        sender.OnSendDriverCommand += Sender_OnSendDriverCommand;
      }
    }

    /// <summary>
    /// Removes a driver command client from valid callbacks.
    /// </summary>
    /// <param name="sender">An object implementing IDriverCommands.</param>
    public void RemoveSender(ISendDriverCommands sender)
    {
      lock (senderListLock)
      {
        sender.OnSendDriverCommand -= Sender_OnSendDriverCommand;
        senderList.Remove(sender);
      }
    }

    /// <summary>
    /// Called when a response arrives from the Driver Command service.
    /// </summary>
    /// <param name="message">The message containing the command response.</param>
    /// <param name="destination">Destination.</param>
    /// <param name="sender">Sender.</param>
    /// <returns>Note that no result guaranties a timeout!</returns>
    object ReceiveResponse(Message message, FQID destination, FQID sender)
    {
      CommandContext context = null;
      try
      {
        var response = (VideoOS.Platform.Messaging.DriverResponseData) message.Data;
        // Responses to commands not built by this class carry other sync objects and are ignored.
        if (response.SyncObject is CommandContext)
        {
          context = (CommandContext) response.SyncObject;

          lock (senderListLock)
          {
            // Reference match against the sender that issued the command; responses for senders
            // already removed are dropped.
            var driverCommand = senderList.FirstOrDefault(s => s == context.Handler);
            if (driverCommand != null)
            {
              ResponseStatus responseStatus;
              string responseString = GetResponseData(message, out responseStatus);

              driverCommand.HandleResponse(new Response(responseString, responseStatus, context));
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Dictionary.Add accepts a null value, so a failure before the context is known still gets
        // tracked.
        var properties = new Dictionary<string, string>();
        properties.Add("ResponseInfo", context?.RequestInfo);
        Tracker.Instance.TrackException(ex, "DriverCommands: ReceiveResponse", properties);
      }

      // Returns the response data, or null when the message carried none.
      return message.Data as VideoOS.Platform.Messaging.DriverResponseData;
    }

    /// <summary>
    /// Creates a driver command based on the type of verb and the command data.
    /// </summary>
    /// <param name="verb">The type of verb.</param>
    /// <param name="command">The command to use.</param>
    /// <returns>The entire driver command.</returns>
    string CreateCommand(Verb verb, string command)
    {
      switch (verb)
      {
        case Verb.GET: return "GET:" + command;
        case Verb.POST: return "POST:" + command;
      }

      throw new NotImplementedException("Unsupported verb: " + verb);
    }

    /// <summary>
    /// Gets the response data from the message.
    /// </summary>
    /// <param name="message">The message containing the response.</param>
    /// <param name="responseStatus">Returns the response status from the message.</param>
    /// <returns>Containing the response string or an error if failed.</returns>
    private string GetResponseData(Message message, out ResponseStatus responseStatus)
    {
      var response = (VideoOS.Platform.Messaging.DriverResponseData)message.Data;
      string errorString;

      if (message.Data != null)
      {
        // When Data is null the cast above is still null and this branch is skipped, so the error
        // comes from message.Reason.
        if (response.Success)
        {
          responseStatus = ResponseStatus.Success;
          return response.Response;
        }
        else
        {
          // An empty ErrorText falls back to the response body.
          errorString = string.IsNullOrEmpty(response.ErrorText) ? response.Response : response.ErrorText;
        }
      }
      else
      {
        errorString = message.Reason;
      }

      // The responses below are errors, firgure out which one
      if (errorString.Contains("Empty response from device"))
      {
        responseStatus = ResponseStatus.Empty;
        return string.Empty;
      }
      if (errorString.Contains("Send driver command not allowed"))
      {
        responseStatus = ResponseStatus.NotAllowed;
        return "Driver command not allowed";
      }
      if (errorString.Contains("Unsupported by device"))
      {
        responseStatus = ResponseStatus.NotSupportedByDevice;
        return "Unsupported by device";
      }
      if (errorString.Contains("503: Service Unavailable"))
      {
        responseStatus = ResponseStatus.ServiceUnavailable;
        return "Service unavailable (503)";
      }
      if (errorString.Contains("SendDriverCommandWithResponse"))
      {
        responseStatus = ResponseStatus.NotSupportedByServer;
        return "Driver commands not supported by server";
      }
      // Also matches the Italian wording of the same connection error.
      if (errorString.Contains("Unable to connect to the remote server") || errorString.Contains("Impossibile effettuare la connessione al server remoto"))
      { // Error message contains localized string for ManagementClient 20.3.4
        responseStatus = ResponseStatus.RemoteServerUnavailable;
        return "Unable to connect to the remote server";
      }
      if (errorString.Contains("underlying connection was closed"))
      {
        responseStatus = ResponseStatus.ConnectionClosed;
        return "The underlying connection was closed";
      }
      if (errorString.Contains("Error processing message"))
      {
        responseStatus = ResponseStatus.MessageProcessingError;
        return "Error processing message (XProtect)";
      }
      if (errorString.Contains("Could not create SSL/TLS secure channel"))
      {
        responseStatus = ResponseStatus.HttpsError;
        return "Could not create SSL/TLS secure channel";
      }
      if (errorString.Contains("XML")) // Occurs when the MEG server returns an error message
      {
        responseStatus = ResponseStatus.Error;
        return string.Format("XProtect error - if running 2021 R2 apply latest cumulative patch installers for the recording servers. Error: {0}", errorString);
      }
      if (errorString.Contains("Token")) // MEG relay: Missing session token, Token expired, Error validating access id
      {
        responseStatus = ResponseStatus.TokenError;
        return errorString;
      }

      // Generic MG error message which should perhaps be parsed and handled
      if (errorString.Contains("Custom command failed. Driver response:"))
      {
        responseStatus = ResponseStatus.HttpErrorCode;
        return "Device returned an HTTP error code";
      }

      // Local driver command service generic error message - 0xABBBCDDD where A=severity, BBB=facility, CDDD=code
      if (genericErrorRegex.IsMatch(errorString))
      {
        responseStatus = ResponseStatus.Error;
        var m = genericErrorRegex.Match(errorString);
        // A code that doesn't fit in an int parses as 0.
        int.TryParse(m.Groups[1].Value, out var hResult);

        // HRESULT will be negative if high bit is set and that would result in a crash in the String.Format so use int.
        // Example message: "ERROR: -2147467259:Driver send data error"
        return string.Format("An error occurred. Error code: 0x{0:X}, Description: {1}", hResult, m.Groups[2].Value);
      }

      // Unknown error message
      Tracker.Instance.TrackEvent("Unknown DriverCommand Error", "ErrorInfo", errorString);
      // Unknown texts are returned whole so the caller still sees the raw error.
      responseStatus = ResponseStatus.Error;
      return "Unknown error: " + errorString;
    }

    /// <summary>
    /// Responds to requests from clients to send a driver command.
    /// </summary>
    /// <param name="sender">The object sending the command.</param>
    /// <param name="args">The command, parameters and verb.</param>
    private void Sender_OnSendDriverCommand(object sender, SendCommandEventArgs args)
    {
      // The context travels as the SyncObject and comes back with the response; that is how
      // ReceiveResponse finds the sender and request data again.
      var commandContext = new CommandContext(args.CameraId, (ISendDriverCommands)sender, $"Command: {args.Command} Parameters: {args.Parameters}", args.UserData);
      var driverCommand = new DriverCommandData()
      {
        Command = CreateCommand(args.Verb, args.Command),
        Parameter = args.Parameters,
        SyncObject = commandContext
      };

      if (args.Verb == Verb.POST)
      {
        // Driver commands sends the post data in UTF8, and XProtect converts to text by using
        // the Windows 1252 code page. Since XML is usually encoded in UTF8 a conversion must 
        // be performed to support non HTTP8 text.
        var bytes = System.Text.Encoding.UTF8.GetBytes(driverCommand.Parameter);
        driverCommand.Parameter = System.Text.Encoding.GetEncoding(1252).GetString(bytes);
      }

      Message driverCommandMessage = new Message("Control.DriverCommand", driverCommand);

      // Fire and forget: the reply comes back later as a "Control.DriverResponse" message.
      EnvironmentManager.Instance.PostMessage(driverCommandMessage, args.CameraId);
    }
  }
}
