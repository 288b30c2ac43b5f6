using System;
using System.Collections.Generic;

namespace Telvonex.ApplicationTracking
{
    /// <summary>
    /// Records usage events, errors and exceptions of one application part.
    /// </summary>
    public interface ITracker
    {
        /// <summary>
        /// When set, a failure to record is thrown to the caller instead of being dropped.
        /// </summary>
        bool ThrowOnError { get; set; }

        void SetProperty(string name, string value);

        void TrackEvent(string eventName);

        void TrackEvent(string eventName, string propertyName, object propertyValue);

        void TrackEvent(string eventName, IDictionary<string, string> properties, IDictionary<string, double> metrics = null);

        void TrackError(string error, Exception exception = null, string message = null, params object[] args);

        void TrackException(Exception exception, string message = null, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null);

        object StartMeasureOperation(string operationName);

        void StopMeasureOperation(object operation);

        ITracker CopyMe();
    }
}
