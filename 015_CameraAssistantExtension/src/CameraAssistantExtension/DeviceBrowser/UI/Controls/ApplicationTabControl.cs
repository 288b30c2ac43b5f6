/*
 * Shows the applications installed on a camera device as tabs, each hosting a web browser that
 * loads that application's configuration page. LoadApplicationsAsync first checks for
 * package-manager support, then calls UpdateAppListAsync. That method merges the application-list
 * API results with generation 3 packages, filters and sorts them, and raises
 * OnNewAcapInstallState. The uiState field decides, through UpdateUI, what the label and picture
 * box show. After a load, a five-second timer fetches the list again and refreshes the tabs; tabs
 * are only built once the Load event has set isControlLoaded. Browsers are pooled in browserCache
 * and reused when free.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Vapix.Applications;
using Telvonex.OptimizerCommon.Vapix.PackageManagement;
using Telvonex.WebBrowser;
using Telvonex.WebBrowser.Client;
using CameraAssistantExtension.DeviceBrowser.CameraAssistant;
using CameraAssistantExtension.DeviceBrowser.Proxy;
using CameraAssistantExtension.DeviceBrowser.Util;
using CameraAssistantExtension.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    internal class ApplicationTabControl : UserControl, ISupportTheme
    {
        /// <summary>
        /// Drives UpdateUI. Only Loading moves on to Loaded, NoApplications or Error in
        /// LoadApplicationsAsync, and PictureBox_Click reloads only from NotLoaded or Error.
        /// </summary>
        private enum UiState
        {
            NotLoaded,
            Loading,
            Loaded,
            NoApplications,
            Error
        }

        /// <summary>
        /// FilterAndSortApplications drops applications whose Id is in this set even when they have
        /// a configuration page; the default HashSet comparer makes the match case sensitive.
        /// </summary>
        [Localizable(false)]
        private readonly HashSet<string> ignoredApplicationIds = new HashSet<string>
        {
            "metadataCollector",
            "Metadata",
            "RemoteAccess",
            "deviceDiagnostics"
        };

        private string defaultApplication;
        private Device device;
        private Theme theme = new Theme();
        private UiState uiState;
        private bool hasPackageManagerSupport;
        /// <summary>
        /// The filtered and sorted list that tabs are built from; each successful refresh replaces
        /// it with a new list, and UnloadApplications clears it.
        /// </summary>
        private IList<AcapInfo> applicationInfoList = new List<AcapInfo>();
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread; it is started after a load and
        /// stopped by UnloadApplications.
        /// </summary>
        private readonly Timer timer = new Timer();
        /// <summary>
        /// Browser pool shared by all tabs; an entry whose IsUsed is false is handed to the next
        /// tab needing content instead of creating a new browser.
        /// </summary>
        private Queue<BrowserInfo> browserCache = new Queue<BrowserInfo>();
        /// <summary>
        /// Set by the Load handler; until then LoadApplicationsAsync leaves building the tabs to
        /// that handler.
        /// </summary>
        private bool isControlLoaded;
        /// <summary>
        /// Null after a successful list fetch, otherwise the localized error text shown in the
        /// Error state.
        /// </summary>
        private string lastError;
        /// <summary>
        /// Stops Timer_Tick from starting a second fetch while one is still running.
        /// </summary>
        private bool isLoadingAppList;

        public event NewAcapInstallStateEventHandler OnNewAcapInstallState;

        public ApplicationTabControl()
        {
            InitializeComponent();
            ApplyTheme(theme);

            // 5000 ms, so the application list is fetched again every five seconds while the timer
            // runs.
            timer.Interval = 5000;
            timer.Tick += Timer_Tick;
        }

        public string CachePath { get; internal set; }

        public void ApplyTheme(Theme theme)
        {
            this.theme = theme;
            // Browsers already in the pool are re-themed as well, with dark mode passed as a flag.
            browserCache.ToList().ForEach(bi => bi.Browser.ApplyTheme(theme.ThemeHint == ThemeHint.Dark));
            pictureBox.BackColor = theme.BackColor;
            label.BackColor = theme.BackColor;
            label.ForeColor = theme.ForeColor;
            flatTabControl.ApplyTheme(theme);
            UpdateUI();
        }

        public async Task LoadApplicationsAsync(Device device, string defaultApplication = null)
        {
            // Clears the previous device's tabs, timer and browser use before anything is loaded
            // for the new device.
            UnloadApplications(true);

            this.device = device;
            this.defaultApplication = defaultApplication;

            uiState = UiState.Loading;
            UpdateUI();

            // Kept locally so the checks after each await can tell whether another load or unload
            // replaced this.device meanwhile; if so, the results are discarded.
            Device deviceToLoad = device;

            try
            {
                hasPackageManagerSupport = await GetPackageManagerSupportAsync(deviceToLoad);
                await UpdateAppListAsync(deviceToLoad);
                // Only continues if still loading the same device. For example, if the user picked
                // another device during the awaits, this.device differs and nothing is shown.
                if (uiState == UiState.Loading && deviceToLoad == this.device)
                {
                    // UpdateAppListAsync records list failures in lastError rather than throwing
                    // them.
                    if (lastError != null)
                    {
                        uiState = UiState.Error;
                        UpdateUI();
                        return;
                    }

                    // For example, three applications that were all filtered out give
                    // NoApplications.
                    uiState = applicationInfoList.Any() ? UiState.Loaded : UiState.NoApplications;
                    UpdateUI();

                    // If Load has not run yet, ApplicationTabControl_Load builds the tabs instead.
                    if (isControlLoaded)
                    {
                        UpdateTabs();
                    }

                    // Also started for NoApplications; ticks then still fetch the list, but
                    // Timer_Tick rebuilds tabs only in the Loaded state.
                    timer.Start();
                }
            }
            catch (Exception ex)
            {
                // Only these two exception types set the Error state; other exceptions are caught
                // without changing uiState.
                if (ex is DeviceDriverException || ex is FaultException<VideoOS.ConfigurationAPI.ConfigurationFaultException.UnauthorizedAccessFault>)
                {
                    if (uiState == UiState.Loading && deviceToLoad == this.device)
                    {
                        lastError = GetLoadAppListErrorText(ex);
                        Log.Error("Failed to get application list for {0}: {1}", device.Address, ex.Message);
                        uiState = UiState.Error;
                        UpdateUI();
                    }
                }
            }
        }

        /// <summary>
        /// With resetDevice false the device is kept, so the NotLoaded state still shows the
        /// refresh icon and PictureBox_Click can reload that device.
        /// </summary>
        public void UnloadApplications(bool resetDevice)
        {
            if (resetDevice) device = null;

            timer.Stop();

            applicationInfoList.Clear();
            flatTabControl.ClearPages();

            uiState = UiState.NotLoaded;
            UpdateUI();

            // Browsers are aborted and marked free but not disposed, so later tabs reuse them.
            browserCache.ToList().ForEach(bi => bi.Browser.Abort());
            browserCache.ToList().ForEach(bi => bi.IsUsed = false);
        }

        public void ReloadPage()
        {
            // Looks up the pooled browser shown in the selected tab; nothing happens if none
            // matches.
            var browserInfo = browserCache.FirstOrDefault(bi => bi.Browser == flatTabControl?.SelectedPage.GetContent());
            browserInfo?.Browser.ReloadPage();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
                timer.Dispose();
                while (browserCache.Count > 0)
                {
                    var bi = browserCache.Dequeue();
                    bi.Browser.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Maps uiState to the label and picture box contents; the tab control's visibility is not
        /// changed here.
        /// </summary>
        private void UpdateUI()
        {
            switch (uiState)
            {
                case UiState.NotLoaded:
                    label.Visible = true;
                    label.Text = Resources.AcapTabNotLoaded;
                    // The refresh icon appears only when there is a device to reload.
                    pictureBox.Visible = device != null;
                    pictureBox.Image = ImageManipulator.Colorize(Resources.Refresh_32x32,
                        (theme.ThemeHint == ThemeHint.Dark) ? Color.White : DraraDex.Grey7);
                break;
                case UiState.Loading:
                    label.Visible = false;
                    pictureBox.Visible = true;
                    pictureBox.Image = theme.ThemeHint == ThemeHint.Dark
                        ? Resources.LoaderDarkTheme
                        : Resources.Loader;
                break;
                case UiState.Loaded:
                    label.Visible = false;
                    pictureBox.Visible = false;
                break;
                case UiState.NoApplications:
                    label.Visible = true;
                    label.Text = Resources.AcapTabNoApps;
                    pictureBox.Visible = false;
                break;
                case UiState.Error:
                    label.Visible = true;
                    pictureBox.Visible = true;
                    // In Error the same refresh icon lets the user retry through PictureBox_Click.
                    pictureBox.Image = ImageManipulator.Colorize(Resources.Refresh_32x32, (theme.ThemeHint == ThemeHint.Dark) ? Color.White : DraraDex.Grey7);
                    label.Text = lastError;
                break;
            }
        }

        [Localizable(false)]
        private async Task<bool> GetPackageManagerSupportAsync(Device device)
        {
            IDeviceDriver deviceDriver = await DeviceCommunicationHelper.CreateDeviceDriverAsync(device, false);

            var result = await deviceDriver.SendGetCommandAsync("telvonex-cgi/param.cgi", "action=list&group=Properties.PackageManager.LicenseKeyManagement");
            if (!string.IsNullOrEmpty(result))
            {
                Match match = Regex.Match(result, $"Properties.PackageManager.LicenseKeyManagement=(.+)");

                if (match.Success)
                {
                    return match.Groups[1].Value == "yes";
                }
            }

            return false;
        }

        /// <summary>
        /// Fetches and stores the list. A failure is caught and turned into lastError text, and the
        /// result is dropped if the device changed during the fetch.
        /// </summary>
        private async Task UpdateAppListAsync(Device deviceToLoad)
        {
            isLoadingAppList = true;
            IEnumerable<AcapInfo> acapInfoList = null;
            Exception loadException = null;

            try
            {
                acapInfoList = await LoadAppListAsync(deviceToLoad);
            }
            catch (Exception ex)
            {
                loadException = ex;
            }
            finally
            {
                // Cleared in finally so a failed fetch does not block later timer fetches.
                isLoadingAppList = false;
            }

            if (deviceToLoad != device) return;

            if (acapInfoList != null)
            {
                lastError = null;
                applicationInfoList = FilterAndSortApplications(acapInfoList);
                // Install states come from the unfiltered list, so subscribers also hear about
                // ignored applications and those without a page.
                var installState = CreateInstallStates(acapInfoList, deviceToLoad);
                var args = new NewAcapInstallStateEventArgs(installState);
                OnNewAcapInstallState?.Invoke(this, args);
            }
            else
            {
                lastError = GetLoadAppListErrorText(loadException);
            }
        }

        /// <summary>
        /// Only entries with a positive AcapNumber are reported. Package-manager entries do not set
        /// it, and a list-API id that fails to parse becomes 0.
        /// </summary>
        private AcapInstallState CreateInstallStates(IEnumerable<AcapInfo> acapInfoList, Device device)
        {
            var allAcaps = new List<AcapVersion>();
            foreach (var acapInfo in acapInfoList)
            {
                if (acapInfo.AcapNumber > 0)
                {
                    allAcaps.Add(new AcapVersion(acapInfo.AcapNumber, acapInfo.Version));
                }
            }
            return new AcapInstallState(allAcaps, device.SerialNumber);
        }

        /// <summary>
        /// Adds package-manager entries of generation 3 to the list-API entries, which are all
        /// marked generation 2. This depends on hasPackageManagerSupport, which timer fetches reuse
        /// from the last load.
        /// </summary>
        private async Task<IEnumerable<AcapInfo>> LoadAppListAsync(Device device)
        {
            IDeviceDriver deviceDriver = await DeviceCommunicationHelper.CreateDeviceDriverAsync(device, false);

            var acapInfoList = await GetInfoFromListApiAsync(deviceDriver);

            if (hasPackageManagerSupport)
            {
                var packageManagerAcapList = await GetInfoFromPackageManagerAsync(deviceDriver);
                var generation3List = packageManagerAcapList.Where(a => a.Generation == 3);

                acapInfoList = acapInfoList.Concat(generation3List);
            }

            return acapInfoList;
        }

        private async Task<IEnumerable<AcapInfo>> GetInfoFromPackageManagerAsync(IDeviceDriver deviceDriver)
        {
            List<AcapInfo> acapList = new List<AcapInfo>();
            PackageManagementService packageManagementService = new PackageManagementService(deviceDriver);

            IEnumerable<PackageInfo> packageList = await packageManagementService.ListAsync();

            foreach (PackageInfo package in packageList)
            {
                // The package manager supplies no display name, so Id also serves as Name; any
                // state other than Active counts as stopped.
                acapList.Add(new AcapInfo
                {
                    Id = package.Id,
                    Name = package.Id,
                    Version = package.VersionName,
                    ConfigurationPage = package.MainPage,
                    IsStopped = package.State != State.Active,
                    Generation = package.Generation
                });
            }

            return acapList;
        }

        private async Task<IEnumerable<AcapInfo>> GetInfoFromListApiAsync(IDeviceDriver deviceDriver)
        {
            List<AcapInfo> acapList = new List<AcapInfo>();
            ApplicationManagementService applicationManagementService = new ApplicationManagementService(deviceDriver);

            IEnumerable<ApplicationInfo> applicationList = await applicationManagementService.ListAsync();

            foreach (ApplicationInfo application in applicationList)
            {
                // A non-numeric ApplicationID leaves appId at 0.
                int.TryParse(application.ApplicationID, out int appId);

                acapList.Add(new AcapInfo
                {
                    Id = application.Name,
                    AcapNumber = appId,
                    Name = application.NiceName,
                    Version = application.Version,
                    ConfigurationPage = application.ConfigurationPage,
                    IsStopped = application.Status == Status.Stopped,
                    Generation = 2
                });
            }

            return acapList;
        }

        /// <summary>
        /// If the tab count equals the application count, pages are updated in place by Id, keeping
        /// their browsers; otherwise all pages are rebuilt. For example, 4 tabs and 5 applications
        /// cause a rebuild, while 4 and 4 only refresh titles and icons.
        /// </summary>
        private void UpdateTabs()
        {                        
            if (flatTabControl.Pages.Count() > 0 && flatTabControl.Pages.Count() == applicationInfoList.Count())
            {
                foreach(var page in flatTabControl.Pages)
                {
                    var info = applicationInfoList.FirstOrDefault(a => a.Id == page.Id);
                    if (info != null)
                    {
                        page.Icon = GetAppIcon(info);
                        page.Name = CreateTabTitle(info);
                        flatTabControl.UpdatePage(page);
                    }
                }
            }
            else
            {
                flatTabControl.ClearPages();

                if (applicationInfoList.Count > 0)
                {
                    // Trims the pool to at most one browser per application, disposing the oldest
                    // entries first.
                    while (browserCache.Count > applicationInfoList.Count)
                    {
                        var bi = browserCache.Dequeue();
                        bi.Browser.Dispose();
                    }

                    IList<FlatTabPage> pageList = new List<FlatTabPage>();
                    FlatTabPage defaultPage = null;

                    foreach (AcapInfo info in applicationInfoList)
                    {
                        // Tab content is requested later through the handler, with the AcapInfo
                        // passed as context.
                        FlatTabPage page = new FlatTabPage(info.Id, CreateTabTitle(info), GetAppIcon(info), FlatTabPage_ContentNeededEventHandler, info);
                        pageList.Add(page);

                        // Matched against Name, not Id; if several applications share that name,
                        // the last one wins.
                        if (info.Name == defaultApplication)
                        {
                            defaultPage = page;
                        }
                    }

                    flatTabControl.SetPages(pageList);

                    if (defaultPage != null)
                    {
                        flatTabControl.SelectedPage = defaultPage;
                    }
                }
            }
}

/// <summary>
/// Builds tab content on request, using the current device field.
/// </summary>
private System.Windows.Forms.Control FlatTabPage_ContentNeededEventHandler(object sender, object context)
{
    AcapInfo info = (AcapInfo)context;

    return CreateBrowser(device, info);
}

private string CreateTabTitle(AcapInfo info)
{
    string title = info.Name;

    // For example, a 40-character name becomes its first 32 characters plus "... ", then " " and
    // the version; names of 33 to 36 characters stay whole.
    if (title.Length > 36)
    {
        title = title.Substring(0, 32) + "... ";
    }

    return title + " " + info.Version;
}

private WebBrowserControl CreateBrowser(Device device, AcapInfo info)
{
    // Takes the first free pooled browser, or else creates one, which starts marked used, and adds
    // it to the pool.
    var browserInfo = browserCache.FirstOrDefault(bi => !bi.IsUsed);

    if (browserInfo == null)
    {
        browserInfo = new BrowserInfo(theme, CachePath);
        browserInfo.Browser.LocalStorage = LocalStorageCreator.CreateCameraAssistantSet();
        browserCache.Enqueue(browserInfo);
    }

    // For a proxy device the credentials target the proxy host, matching the proxy address that
    // CreateAppConfigUrl uses.
    Credentials credentials =
        new Credentials(device.UserName, device.Password, device is IProxyDevice proxyDevice ? proxyDevice.ProxyHost : device.Host);

    browserInfo.IsUsed = true;
    browserInfo.Browser.SetCredentials(credentials);
    browserInfo.Browser.SecurityOptions = DeviceHelper.GetBrowserSecurityOptionsForDevice(device);
    browserInfo.Browser.LoadPage(CreateAppConfigUrl(device, info));

    return browserInfo.Browser;
}

private Image GetAppIcon(AcapInfo appInfo)
{
    // Stopped applications get no icon; running ones get a green status icon.
    if (appInfo.IsStopped)
        return null;

    return ImageManipulator.Colorize(Resources.StatusIcon, DraraDex.Green);
}

private IList<AcapInfo> FilterAndSortApplications(IEnumerable<AcapInfo> applicationList)
{
    List<AcapInfo> list = applicationList.Where(app =>
    {
        if (string.IsNullOrWhiteSpace(app.ConfigurationPage))
            return false;
        else if (ignoredApplicationIds.Contains(app.Id))
            return false;
        else
            return true;
    }).ToList();

    // Stopped applications sort after running ones; among equal states, entries with the same name
    // go by descending version. Different names compare equal, so their order is left to
    // List.Sort, which is not stable.
    list.Sort(delegate (AcapInfo app1, AcapInfo app2)
    {
        if (app1.IsStopped != app2.IsStopped)
        {
            return app1.IsStopped && !app2.IsStopped ? 1 : -1;
        }
        else if (app1.Name == app2.Name)
        {
            // Negating CompareTo puts the greater version first.
            return -app1.Version.CompareTo(app2.Version);
        }
        else
            return 0;
    });

    return list;
}

[Localizable(false)]
private string CreateAppConfigUrl(Device device, AcapInfo info)
{
    // Thrown while a browser is being created, so it reaches whoever requested the tab content.
    if (device.SecurityOptions == null)
    {
        throw new Exception("Security options unknown");
    }
    if (device is IProxyDevice proxyDevice)
    {
        // The address and the configuration page path are joined directly, with no separator
        // added.
        return proxyDevice.ProxyAddress + info.ConfigurationPage;
    }
    else
    {
        return device.Address + info.ConfigurationPage;
    }
}

private string GetLoadAppListErrorText(Exception ex)
{
    // NotFoundException gets its own message; any other exception, or null, gets the generic one.
    if (ex is NotFoundException)
        return Resources.AcapTabErrorNotFound;
    else
        return Resources.AcapTabErrorOther;
}

/// <summary>
/// Builds the tabs for a list that loaded before the control was shown; exceptions go to the
/// tracker instead of propagating.
/// </summary>
private void ApplicationTabControl_Load(object sender, EventArgs e)
{
    try
    {
        isControlLoaded = true;

        UpdateTabs();

        Tracker.Instance.TrackEvent("App Tab Shown", "AppCount", applicationInfoList.Count);
    }
    catch (Exception ex)
    {
        Tracker.Instance.TrackException(ex);
    }
}

private void Timer_Tick(object sender, EventArgs e)
{
    if (device != null && !isLoadingAppList)
    {
        // The continuation runs on the UI synchronization context, so UpdateTabs touches controls
        // on the UI thread.
        UpdateAppListAsync(device).ContinueWith(a =>
        {
            if (a.IsFaulted)
            {
                Log.Error($"Update app list error: {a.Exception?.InnerException}");
            }
            else
            {
                // Tabs are rebuilt only in Loaded, so a device that had no applications does not
                // gain tabs from a later fetch.
                if (isControlLoaded && uiState == UiState.Loaded)
                {
                    try
                    {
                        UpdateTabs();
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"Update app tabs error: {ex}");
                    }
                }
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }
}

private void PictureBox_Click(object sender, EventArgs e)
{
    if (uiState == UiState.NotLoaded || uiState == UiState.Error)
    {
        LoadApplicationsAsync(device).LogError();
    }
}

private void FlatTabControl_OnTabSelected(object sender, EventArgs e)
{
    // If the selected tab's browser is not initialized, every pooled browser is disposed and the
    // content of every page is cleared.
    WebBrowserControl wb = (WebBrowserControl)flatTabControl.SelectedPage.GetContent();
    if(!wb.IsInitialized)
    {
        while (browserCache.Count > 0)
        {
            var bi = browserCache.Dequeue();
            bi.Browser.Dispose();
        }

        foreach (FlatTabPage ftp in flatTabControl.Pages)
        {
            ftp.ClearContent();
            flatTabControl.UpdatePage(ftp);
        }
    }
}

private IContainer components = null;
private FlatTabControl flatTabControl;
private PictureBox pictureBox;
private Label label;

private void InitializeComponent()
{
    ComponentResourceManager resources = new ComponentResourceManager(typeof(ApplicationTabControl));
    pictureBox = new PictureBox();
    label = new Label();
    flatTabControl = new FlatTabControl();
    ((ISupportInitialize)pictureBox).BeginInit();
    SuspendLayout();

    resources.ApplyResources(pictureBox, "pictureBox");
    pictureBox.Image = Resources.Refresh_32x32;
    pictureBox.Name = "pictureBox";
    pictureBox.TabStop = false;
    pictureBox.Click += PictureBox_Click;

    resources.ApplyResources(label, "label");
    label.ForeColor = SystemColors.GrayText;
    label.Name = "label";

    flatTabControl.BackColor = SystemColors.Window;
    resources.ApplyResources(flatTabControl, "flatTabControl");
    flatTabControl.Name = "flatTabControl";
    flatTabControl.OnTabSelected += FlatTabControl_OnTabSelected;

    resources.ApplyResources(this, "$this");
    AutoScaleMode = AutoScaleMode.Font;
    BackColor = Color.White;
    Controls.Add(pictureBox);
    Controls.Add(label);
    Controls.Add(flatTabControl);
    Name = "ApplicationTabControl";
    Load += ApplicationTabControl_Load;
    ((ISupportInitialize)pictureBox).EndInit();
    ResumeLayout(false);
}
    }
}
