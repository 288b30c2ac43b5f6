/*
 * Builds and reads version two of the hello exchange. It carries the same module type, version and
 * status as version one, but sends every value as a string. SystemManager subscribes, sends and
 * parses through both this class and HelloMessageService, choosing between them by message id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.Hello
{
    [Localizable(false)]
    internal class HelloMessageServiceV2 : IHelloMessageService
    {
        public string RequestMessageId { get => OptimizerMessages.HelloRequestV2; }

        public string ResponseMessageId { get => OptimizerMessages.HelloResponseV2; }

        public Message CreateRequest(ModuleType moduleType, Version moduleVersion)
        {
            return new Message(RequestMessageId, CreateMessageData(moduleType, moduleVersion));
        }

        public Message CreateResponse(ModuleType moduleType, Version moduleVersion, string status)
        {
            return new Message(ResponseMessageId, CreateMessageData(moduleType, moduleVersion, status));
        }

        public HelloMessageData ParseMessage(Message message)
        {
            return ParseMessageData(message.Data);
        }

        private object CreateMessageData(ModuleType moduleType, Version moduleVersion, string status = null)
        {
            // Each value is converted to text, so an enum whose integer value is 3 is sent as "3".
            // A request carries a null status string.
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("ModuleType", ((int)moduleType).ToString()),
                new KeyValuePair<string, string>("ModuleVersion", moduleVersion.ToString()),
                new KeyValuePair<string, string>("Status", status)
            };
        }

        private HelloMessageData ParseMessageData(object data)
        {
            // Only a List<KeyValuePair<string, string>> passes, so a version one list with object
            // values is rejected here.
            if (!(data is List<KeyValuePair<string, string>> propertyList))
            {
                throw new Exception("Message data does not contain a property list");
            }

            // As in version one, absent keys leave Unknown, a null version and a null status.
            var moduleType = ModuleType.Unknown;
            Version moduleVersion = null;
            string status = null;
            foreach (var keyValue in propertyList)
            {
                switch (keyValue.Key)
                {
                    case "ModuleType":
                        // int.Parse throws on a missing or non-numeric value, unlike the version
                        // text below, which falls back to null.
                        moduleType = (ModuleType)int.Parse(keyValue.Value);
                        break;
                    case "ModuleVersion":
                        Version.TryParse(keyValue.Value, out moduleVersion);
                        break;
                    case "Status":
                        status = keyValue.Value;
                        break;
                }
            }
            return new HelloMessageData(moduleType, moduleVersion, status);
        }
    }
}
