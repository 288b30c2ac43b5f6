/*
 * Internal builder and parser of platform hello messages. Requests carry a module type and
 * version, and responses add a status. It exposes the request and response message ids.
 */
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.Hello
{
    internal interface IHelloMessageService
    {
        string RequestMessageId { get; }
        string ResponseMessageId { get; }

        Message CreateRequest(
            ModuleType moduleType,
            System.Version moduleVersion);
        Message CreateResponse(
            ModuleType moduleType,
            System.Version moduleVersion,
            string status);
        HelloMessageData ParseMessage(Message message);
    }
}
