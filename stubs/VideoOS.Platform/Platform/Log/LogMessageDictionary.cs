// Stand-in for the VMS SDK (VideoOS.*): the messages one application's component writes to the log, in one
// language. See the README.
using System.Collections.Generic;

namespace VideoOS.Platform.Log
{
    public class LogMessageDictionary
    {
        public LogMessageDictionary(string culture, string version, string application, string component, IDictionary<string, LogMessage> messages, string resourceType)
        {
            Culture = culture;
            Version = version;
            Application = application;
            Component = component;
            Messages = new Dictionary<string, LogMessage>(messages);
            ResourceType = resourceType;
        }

        public string Culture { get; }
        public string Version { get; }
        public string Application { get; }
        public string Component { get; }
        public Dictionary<string, LogMessage> Messages { get; }
        public string ResourceType { get; }
    }
}
