using System;
using System.Linq;
using PelreTro;
using Telvonex.Stubs.VmsHost;

namespace Telvonex.Tests.Dewarp
{
    /// <summary>
    /// The dewarp plug-in loaded and initialized as the host's Smart Client part loads it. (Mono only
    /// sets up the view item manager, whose methods name WPF types, once the loader has gone through
    /// the assembly's types.)
    /// </summary>
    internal sealed class DewarpPlugin : IDisposable
    {
        private readonly LoadedPlugins loaded;

        public DewarpPlugin()
        {
            loaded = PluginLoader.Load(new[] { typeof(VideoDewarpDefinition).Assembly.Location });
            loaded.Init();
            Definition = loaded.Initialized.OfType<VideoDewarpDefinition>().Single();
        }

        public VideoDewarpDefinition Definition { get; }

        public void Dispose()
        {
            loaded.Close();
        }
    }
}
