using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CameraAssistantExtension.Admin.RootNode;
using CameraAssistantExtension.SystemOverview;
using CameraAssistantExtension.SystemOverview.SiteController;
using CameraAssistantExtension.SystemOverview.SiteController.Services;
using Newtonsoft.Json.Linq;
using Telvonex.EventServer;
using Telvonex.OptimizerCommon.SystemControl;
using Telvonex.Stubs.CloudServices;
using Telvonex.Stubs.VmsHost;
using Telvonex.WebBrowser.Client;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    /// <summary>
    /// The cloud stand-in for the whole run: its address is read once by the plug-in (settings
    /// TELVONEX_CLOUD_URL and TELVONEX_CLOUD_LOGIN_URL), so one port is chosen for all tests.
    /// </summary>
    internal static class CloudStandIn
    {
        public const string Account = "installer@example.com";

        public static readonly int Port = FreePort();

        static CloudStandIn()
        {
            Environment.SetEnvironmentVariable("TELVONEX_CLOUD_URL", "http://127.0.0.1:" + Port);
            Environment.SetEnvironmentVariable("TELVONEX_CLOUD_LOGIN_URL", "http://127.0.0.1:" + Port);
        }

        /// <summary>A cloud with the account signed in already and, when asked, the site controller of the site's recorder (127.0.0.1).</summary>
        public static (CloudServer Cloud, SiteController Controller) Start(bool withSiteController)
        {
            var state = new CloudState { SignedIn = Account };
            state.Accounts[Account] = "cloud-pass";
            state.AddOrganization("Existing organization", new[] { Account });
            var cloud = new CloudServer(state, Port);
            cloud.Start();
            SiteController controller = null;
            if (withSiteController)
            {
                controller = new SiteController(new JObject { ["host"] = "127.0.0.1", ["name"] = "Edge host", ["version"] = "1.9.2", ["rootPassword"] = "PASSWORD_PLACEHOLDER" }, state);
                controller.Start();
            }
            return (cloud, controller);
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }

    [Collection("VideoOS site")]
    public class SystemOverviewTests : IDisposable
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);
        private readonly CameraAssistantSite site = new CameraAssistantSite();
        private Form host;

        public SystemOverviewTests()
        {
            // The browser window is started for a program that has a window open. The window, and the tests that
            // wait for the overview's awaits, are on the WinForms thread.
            WinFormsThread.Run(() =>
            {
                host = new Form();
                host.Show();
            });
        }

        public void Dispose()
        {
            WinFormsThread.Run(() =>
            {
                WebBrowserEngine.Close();
                host.Dispose();
            });
            site.Dispose();
        }

        /// <summary>Runs the window's messages until the condition holds.</summary>
        private static bool PumpUntil(Func<bool> condition)
        {
            var until = DateTime.UtcNow + Timeout;
            while (!condition() && DateTime.UtcNow < until)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        private static T Await<T>(Task<T> task)
        {
            Await((Task)task);
            return task.Result;
        }

        private static void Await(Task task)
        {
            Assert.True(PumpUntil(() => task.IsCompleted), "timed out");
            task.GetAwaiter().GetResult();
        }

        private static IEnumerable<T> Find<T>(Control control) where T : Control
        {
            return control.Controls.Cast<Control>().SelectMany(c => (c is T t ? new[] { t } : new T[0]).Concat(Find<T>(c)));
        }

        /// <summary>Signs in through the browser window on the cloud stand-in.</summary>
        private static SiteControllerHelper SignIn(SolmeBexLoginService login)
        {
            Assert.True(Await(login.LoginAsync()));
            Assert.Equal(CloudStandIn.Account, login.UserEmail);
            var helper = new SiteControllerHelper();
            helper.SetAccessToken(login);
            return helper;
        }

        [Fact]
        public void TheOverviewListsTheEventServerModuleFromItsHello()
        {
            // The module's version is the installation's (registry); a run without one gets it set here.
            WinFormsThread.Run(() => EventPluginVersionTests.WithInstalledVersion(() =>
            {
                // The event-server plug-in runs in the host's Event Server part, a process of its own, which carries the
                // site's messages; this process plays the Management Client with the overview's plug-in.
                SiteFile.Load(SiteFile.DefaultPath());
                var eventServer = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(ProgramRunner.BuildFolder, "VmsHost.exe")}\" --event --site \"{SiteFile.Current.FilePath}\" --plugins \"{typeof(WelvaTecDefinition).Assembly.Location}\"")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                });
                eventServer.BeginOutputReadLine();
                var type = EnvironmentManager.Instance.EnvironmentType;
                EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Administration;
                Environment.SetEnvironmentVariable("TELVONEX_ONLINE_CHECK_URL", "http://127.0.0.1:9/");
                var plugins = PluginLoader.Load(new[] { typeof(RootNodeManager).Assembly.Location });
                try
                {
                    plugins.Init();
                    // The event-server plug-in starts its system manager 10 seconds after Init.
                    Assert.True(PumpUntil(() => SystemManager.Instance.RequestMachineListAsync(TimeSpan.FromSeconds(1)).Result.Any(m => m.ModuleList.Values.Any(x => x.Type == ModuleType.EventServer))));

                    using (var control = new SystemOverviewItemManager().GenerateDetailUserControl())
                    {
                        Assert.NotNull(control);
                        host.Controls.Add(control);

                        Assert.True(PumpUntil(() => Find<MachineInfoPanel>(control).Any(p => p.MachineInfoWrapper.Modules.Any(m => m.Type == ModuleType.EventServer))));
                    }
                }
                finally
                {
                    plugins.Close();
                    EnvironmentManager.Instance.EnvironmentType = type;
                    Environment.SetEnvironmentVariable("TELVONEX_ONLINE_CHECK_URL", null);
                    eventServer.StandardInput.Close();
                    if (!eventServer.WaitForExit(30000))
                    {
                        eventServer.Kill();
                    }
                }
            }));
        }

        [Fact]
        public void ARefreshThatCannotReachTheCloudKeepsTheMachinesOnTheOverview()
        {
            // The overview needs the installed version (registry); a run without one gets it set here.
            WinFormsThread.Run(() => EventPluginVersionTests.WithInstalledVersion(() =>
            {
                SiteFile.Load(SiteFile.DefaultPath());
                var type = EnvironmentManager.Instance.EnvironmentType;
                EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Administration;
                Environment.SetEnvironmentVariable("TELVONEX_ONLINE_CHECK_URL", "http://127.0.0.1:9/");
                var plugins = PluginLoader.Load(new[] { typeof(RootNodeManager).Assembly.Location });
                var (cloud, _) = CloudStandIn.Start(false);
                try
                {
                    plugins.Init();
                    using (var login = new SolmeBexLoginService())
                    using (var control = new SystemOverviewItemManager().GenerateDetailUserControl())
                    {
                        host.Controls.Add(control);
                        Assert.True(PumpUntil(() => Find<MachineInfoPanel>(control).Any()));

                        // Signed in, as the overview's account link does it.
                        var helper = (SiteControllerHelper)control.GetType().GetField("siteControllerHelper", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(control);
                        Assert.True(Await(login.LoginAsync()));
                        helper.SetAccessToken(login);

                        // The cloud gone, the refresh fails with a connection error; the machines stay listed.
                        cloud.Dispose();
                        var refresh = Find<Button>(control).Single(b => b.Name == "buttonRefresh");
                        refresh.PerformClick();
                        Assert.False(refresh.Enabled);
                        Assert.True(PumpUntil(() => refresh.Enabled));
                        Assert.NotEmpty(Find<MachineInfoPanel>(control));
                    }
                }
                finally
                {
                    cloud.Dispose();
                    plugins.Close();
                    EnvironmentManager.Instance.EnvironmentType = type;
                    Environment.SetEnvironmentVariable("TELVONEX_ONLINE_CHECK_URL", null);
                }
            }));
        }

        [Fact]
        public void ASiteControllerIsOnboardedOnItsStandIn()
        {
            WinFormsThread.Run(() =>
            {
                var (cloud, controller) = CloudStandIn.Start(true);
                using (cloud)
                using (controller)
                using (var login = new SolmeBexLoginService())
                {
                    var helper = SignIn(login);

                    // The recorder's site controller answers discovery, not yet provisioned.
                    var recorder = Await(helper.GetRecordingServersDataAsync(CancellationToken.None))["127.0.0.1"];
                    Assert.True(recorder.SiteControllerFound);
                    Assert.False(recorder.HasProvisionedSiteController);

                    // A new organization, as the sidebar's create-organization control asks for.
                    recorder.Organization.Name = "New organization";
                    Await(helper.SetupOrganizationAndGetOrgIdAndOrgCertAsync(recorder, "Recorder", "Added from the system overview", true));

                    var organization = cloud.State.Organizations.Single(o => o.Name == "New organization");
                    Assert.Equal(organization.Id, controller.OrganizationId);
                    Assert.True(organization.DataCollection);
                    Assert.Equal("Recorder", organization.Sites.Single().Name);

                    // The refresh finds it provisioned in the cloud's sites.
                    recorder = Await(helper.GetRecordingServersDataAsync(CancellationToken.None))["127.0.0.1"];
                    Assert.True(recorder.HasProvisionedSiteController);
                    Assert.Equal(organization.Id, recorder.Organization.Id);
                    Assert.Equal(controller.ApiPort, recorder.GraphQLPort);
                }
            });
        }

        [Fact]
        public void UnreachableServersLeaveTheSiteControllerNotFoundOrFailTheRefresh()
        {
            WinFormsThread.Run(() =>
            {
                var (cloud, controller) = CloudStandIn.Start(false);
                using (var login = new SolmeBexLoginService())
                {
                    SiteControllerHelper helper;
                    using (cloud)
                    {
                        helper = SignIn(login);

                        // No site controller on the recorder: it is listed as not found.
                        var recorder = Await(helper.GetRecordingServersDataAsync(CancellationToken.None))["127.0.0.1"];
                        Assert.False(recorder.SiteControllerFound);
                    }

                    // The cloud gone: the refresh fails with the connection error the overview shows.
                    var refresh = helper.GetRecordingServersDataAsync(CancellationToken.None);
                    PumpUntil(() => refresh.IsCompleted);
                    Assert.IsType<WebException>(refresh.Exception?.GetBaseException());
                }
            });
        }
    }
}
