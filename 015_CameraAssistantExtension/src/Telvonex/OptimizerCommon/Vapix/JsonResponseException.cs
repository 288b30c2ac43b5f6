using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Telvonex.OptimizerCommon.Vapix
{
  /// <summary>
  /// Exception to indicate an error from a JSON response from a VAPIX API.
  /// </summary>
  [Serializable]
  [Localizable(false)]
  public class JsonResponseException : Exception
  {
    /// <summary>
    /// Creates a new instance of the exception.
    /// </summary>
    public JsonResponseException() : base() {}

    /// <summary>
    /// Creates a new instance of the exception.
    /// </summary>
    /// <param name="message">The device error message.</param>
    /// <param name="errorCode">The error code from the API command.</param>
    public JsonResponseException(string message, int errorCode) : base(message)
    {
      ErrorCode = errorCode;
    }

    /// <summary>
    /// Creates a new instance of the exception based on serialization data.
    /// </summary>
    /// <param name="info">The serialization data.</param>
    /// <param name="context">The serialization context.</param>
    protected JsonResponseException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      // Reads the value written by GetObjectData; both must use the key "ErrorCode".
      ErrorCode = (int)info.GetValue("ErrorCode", typeof(int));
    }

    /// <summary>
    /// Gets the error code from the API command.
    /// </summary>
    public int ErrorCode { get; private set; }
    
    /// <summary>
    /// Serializes the object.
    /// </summary>
    /// <param name="info">Serialization data</param>
    /// <param name="context">Serialization context</param>
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      if (info == null)
        throw new ArgumentNullException("info");

      // Custom fields go in before the base data; the deserializing constructor reads them back by
      // name.
      info.AddValue("ErrorCode", ErrorCode);

      base.GetObjectData(info, context);
    }
  }
}
