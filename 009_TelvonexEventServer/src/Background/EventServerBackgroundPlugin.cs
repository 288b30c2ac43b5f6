using System;
using System.Collections.Generic;
using System.Reflection;
using VideoOS.Platform;
using VideoOS.Platform.Background;

namespace Telvonex.EventServer.Background
{
    /// <summary>
    /// The background plugin that runs in the event server service.
    /// </summary>
    public class EventServerBackgroundPlugin : BackgroundPlugin
    {
        /// <summary>
        /// The Id of the plugin;
        /// This example uses the Id of the definition class.
        /// </summary>
        public override Guid Id => WelvaTecDefinition.BackgroundPlugin;

        /// <summary>
        /// The displayable name of the plugin.
        /// </summary>
        public override string Name => $"{System.Reflection.Assembly.GetExecutingAssembly().GetName().Name} Background Plugin";

        /// <summary>
        /// Loaded only in the service environment, which is the event server.
        /// </summary>
        public override List<EnvironmentType> TargetEnvironments => new List<EnvironmentType>() { EnvironmentType.Service };

        /// <summary>
        /// Called on initialization.
        /// </summary>
        public override void Init()
        {
        }

        /// <summary>
        /// Called on closing.
        /// </summary>
        public override void Close()
        {
        }
    }
}
