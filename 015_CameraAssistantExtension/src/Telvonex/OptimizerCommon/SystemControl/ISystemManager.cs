/*
 * Contracts for system control. A manager reports its connection count and returns a machine list
 * asynchronously within a given wait. A delegate supplies Module info, and ModuleType lists module
 * kinds. A hello-message service creates request and response messages that carry module type and
 * version, and parses incoming messages.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl
{
    internal interface ISystemManager
    {
        int ConnectionCount { get; }
        Task<ICollection<Machine>> RequestMachineListAsync(TimeSpan wait);
    }

    internal delegate Module ModuleInfoCallback();

    public enum ModuleType
    {
        Unknown,
        OptimizerClientPlugins,
        BodyWornExtension,
        EventPlugin,
        MetadataProcessor
    }
}

namespace Telvonex.OptimizerCommon.SystemControl.Communication.Hello
{
    internal interface IHelloMessageService
    {
        string RequestMessageId { get; }
        string ResponseMessageId { get; }
        Message CreateRequest(ModuleType moduleType, Version moduleVersion);
        Message CreateResponse(ModuleType moduleType, Version moduleVersion, string status);
        HelloMessageData ParseMessage(Message message);
    }
}
