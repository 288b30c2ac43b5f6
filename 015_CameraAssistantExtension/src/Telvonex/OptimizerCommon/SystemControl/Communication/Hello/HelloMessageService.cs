/*
 * Builds and reads version one of the hello exchange, in which modules announce their type,
 * version and status. The request and the response carry the same three-entry property list under
 * their own message ids, and ParseMessage turns a received list back into HelloMessageData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.Hello
{
    [Localizable(false)]
    internal class HelloMessageService : IHelloMessageService
    {
        public string RequestMessageId { get => OptimizerMessages.HelloRequest; }

        public string ResponseMessageId { get => OptimizerMessages.HelloResponse; }

        public Message CreateRequest(ModuleType moduleType, Version moduleVersion)
        {
            //No topic filtering with version one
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

        /// <summary>
        /// Values keep their native types: the module type as a boxed int and the version as text,
        /// so moduleVersion must not be null. Requests carry a null status.
        /// </summary>
        private object CreateMessageData(ModuleType moduleType, Version moduleVersion, string status = null)
        {
            return new List<KeyValuePair<string, object>> {
                new KeyValuePair<string, object>("ModuleType", (int)moduleType),
                new KeyValuePair<string, object>("ModuleVersion", moduleVersion.ToString()),
                new KeyValuePair<string, object>("Status", status)
            };
        }

        private HelloMessageData ParseMessageData(object data)
        {
            // Only a List<KeyValuePair<string, object>> passes; the version two list of strings
            // fails this test and throws.
            if (!(data is List<KeyValuePair<string, object>> propertyList))
            {
                throw new Exception("Message data does not contain a property list");
            }

            // Absent keys keep these defaults and unknown keys are ignored, so an empty list
            // yields ModuleType.Unknown with a null version and a null status.
            var moduleType = ModuleType.Unknown;
            Version moduleVersion = null;
            string status = null;
            foreach (var keyValue in propertyList)
            {
                switch (keyValue.Key)
                {
                    case "ModuleType":
                        moduleType = (ModuleType)keyValue.Value;
                        break;
                    case "ModuleVersion":
                        // Version text that does not parse leaves moduleVersion null instead of
                        // throwing.
                        Version.TryParse((string)keyValue.Value, out moduleVersion);
                        break;
                    case "Status":
                        status = (string)keyValue.Value;
                        break;
                }
            }
            return new HelloMessageData(moduleType, moduleVersion, status);
        }
    }
}
