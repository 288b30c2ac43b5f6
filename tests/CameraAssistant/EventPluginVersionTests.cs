using System;
using System.Threading;
using System.Threading.Tasks;
using CameraAssistantExtension.ActionManager.Services;
using CameraAssistantExtension.Admin.RootNode;
using Telvonex.EventServer;
using Telvonex.OptimizerCommon.SystemControl;
using Telvonex.Stubs.VmsHost;
using VideoOS.Platform;
using Microsoft.Win32;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    /// <summary>
    /// The Actions node asks the event-server plug-in its version over the messaging (the system manager's hello);
    /// with no event plug-in answering it looks for the plug-in's file. One process holds one system manager: the
    /// plug-in that initializes it answers the hello, so each test loads only the plug-in whose answer it needs.
    /// </summary>
    [Collection("VideoOS site")]
    public class EventPluginVersionTests
    {
        private const string SettingsKey = @"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect";
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        private static bool SystemManagerStarted()
        {
            try
            {
                return SystemManager.Instance != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Runs the test with the installation's version set (a run without one gets it here).</summary>
        internal static void WithInstalledVersion(Action test)
        {
            var setVersion = false;
            using (var settings = Registry.LocalMachine.CreateSubKey(SettingsKey))
            {
                if (settings.GetValue("CurrentVersion") == null)
                {
                    settings.SetValue("CurrentVersion", "4.5.0.0");
                    setVersion = true;
                }
            }
            try
            {
                test();
            }
            finally
            {
                if (setVersion)
                {
                    using (var settings = Registry.LocalMachine.CreateSubKey(SettingsKey))
                    {
                        settings.DeleteValue("CurrentVersion", false);
                    }
                }
            }
        }

        [Fact]
        public void TheEventServerPluginAnswersItsVersionOverTheMessaging()
        {
            using (new CameraAssistantSite())
            {
                WithInstalledVersion(() =>
                {
                    var plugins = PluginLoader.Load(new[] { typeof(WelvaTecDefinition).Assembly.Location });
                    try
                    {
                        plugins.Init();
                        // The event-server plug-in starts its system manager 10 seconds after Init.
                        var until = DateTime.UtcNow + Timeout;
                        while (!SystemManagerStarted() && DateTime.UtcNow < until)
                        {
                            Thread.Sleep(100);
                        }
                        Assert.True(SystemManagerStarted());

                        var status = Task.Run(() => new EventPluginVersionService().GetStatusAsync()).Result;

                        Assert.Equal(EventPluginStatus.UpToDate, status);
                    }
                    finally
                    {
                        plugins.Close();
                    }
                });
            }
        }

        [Fact]
        public void WithOnlyTheManagementClientPluginAnsweringNoEventPluginIsDetected()
        {
            // The node then looks for the plug-in's file instead; that check is in ActionManagerUserControl, whose
            // pages hold a WPF control (ActionForm's ElementHost) and are not created under Mono.
            using (new CameraAssistantSite())
            {
                WithInstalledVersion(() =>
                {
                var type = EnvironmentManager.Instance.EnvironmentType;
                Environment.SetEnvironmentVariable("TELVONEX_ONLINE_CHECK_URL", "http://127.0.0.1:9/");
                EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Administration;
                var plugins = PluginLoader.Load(new[] { typeof(RootNodeManager).Assembly.Location });
                try
                {
                    // Its system manager answers the hello itself, as a module that is no event plug-in.
                    plugins.Init();
                    Assert.True(SystemManagerStarted());

                    var status = Task.Run(() => new EventPluginVersionService().GetStatusAsync()).Result;

                    Assert.Equal(EventPluginStatus.NotDetected, status);
                }
                finally
                {
                    plugins.Close();
                    EnvironmentManager.Instance.EnvironmentType = type;
                    Environment.SetEnvironmentVariable("TELVONEX_ONLINE_CHECK_URL", null);
                }
                });
            }
        }
    }
}
