namespace CameraAssistantExtension.DeviceBrowser.CameraAssistant
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows.Forms;

  using Telvonex.LoggerRegistryConfig;
  using Telvonex.OptimizerCommon.Util;
  using Telvonex.WebBrowser;
  using Telvonex.WebBrowser.Client;

  using UI.Util;
  using Util;

  /// <summary>
  /// Control for showing web content in CA
  /// </summary>
  internal class SettingsView : Panel
  {
    /// <summary>
    /// The capacity argument only sizes the queue; the limit is enforced in GetBrowserForDevice.
    /// Order is creation order, because reusing a cached browser does not move it.
    /// </summary>
    private readonly Queue<KeyValuePair<Device, WebBrowserControl>> webBrowserCache = new Queue<KeyValuePair<Device, WebBrowserControl>>(browserCacheSize);
    private static int browserCacheSize = 5;

    private WebBrowserControl currentWebBrowserControl;

    /// <summary>
    /// Gets or sets the path to the folder where the web browser stores cache and cookies.
    /// </summary>
    public string CachePath { get; set; }

    /// <summary>
    /// Loads the relevant page for the device supplied.
    /// </summary>
    public void LoadPage(Device device)
    {
      Log.Debug("Loading content for {0} at {1}", device.Name, device.Address);
      // The previous browser is only detached, not disposed, so it stays cached with its loaded
      // page.
      if (currentWebBrowserControl != null)
        this.Controls.Remove(currentWebBrowserControl);

      currentWebBrowserControl = GetBrowserForDevice(device);

      currentWebBrowserControl.Dock = DockStyle.Fill;
      this.Controls.Add(currentWebBrowserControl);
    }

    /// <summary>
    /// Loads the relevant error page for the device supplied.
    /// </summary>
    /// <param name="device">The device that the error page corresponds to.</param>
    /// <param name="errorMessage">The message displayed for the error</param>
    /// <param name="caption">the caption displayed for the error. If this caption is null, an empty caption is used.</param>
    public void ShowError(Device device, string errorMessage, string caption = null)
    {
      if (currentWebBrowserControl != null)
        this.Controls.Remove(currentWebBrowserControl);

      currentWebBrowserControl = GetBrowserForDevice(device);

      currentWebBrowserControl.Dock = DockStyle.Fill;
      this.Controls.Add(currentWebBrowserControl);

      currentWebBrowserControl?.ShowError(errorMessage, caption);
    }

    /// <summary>
    /// Reloads the current page.
    /// </summary>
    public void ReloadPage()
    {
      currentWebBrowserControl?.ReloadPage();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Dispose all cached browsers
        while (webBrowserCache.Count > 0)
          webBrowserCache.Dequeue().Value.Dispose();

        // Dispose the currently shown browser.
        if (currentWebBrowserControl != null)
          currentWebBrowserControl.Dispose();
      }

      base.Dispose(disposing);
    }

    private WebBrowserControl GetBrowserForDevice(Device device)
    {
      WebBrowserControl webBrowserControl = webBrowserCache.FirstOrDefault(b => b.Key == device).Value;

      // A cached browser that is not initialized is not reused; a new one is created for the
      // device.
      if (webBrowserControl != null && !webBrowserControl.IsInitialized)
      {
        // Set to null to create a new one.
        WebBrowserControl staleBrowser = webBrowserControl;
        webBrowserControl = null;

        // Remove the stale browser from the cache, keeping the order of the others, and dispose it.
        int cachedCount = webBrowserCache.Count;
        for (int i = 0; i < cachedCount; i++)
        {
          KeyValuePair<Device, WebBrowserControl> entry = webBrowserCache.Dequeue();
          if (entry.Value != staleBrowser)
            webBrowserCache.Enqueue(entry);
        }
        staleBrowser.Dispose();
      }

      if (webBrowserControl == null)
      {
        // Init runs before every browser creation, each time with the current CachePath.
        WebBrowserEngine.Init(CachePath);
        webBrowserControl = WebBrowserEngine.CreateNew();

        string password = device.Password;
        string username = device.UserName;
        Credentials credentials;

        // Proxy devices get credentials for the proxy host; other devices get credentials for the
        // device host.
        if (device is DeviceBrowser.Proxy.IProxyDevice proxyDevice)
        {
          credentials = new Credentials(username, password, proxyDevice.ProxyHost);
        }
        else
        {
          credentials = new Credentials(username, password, device.Host);
        }

        // Local storage, credentials and security options are all set before the page load starts.
        webBrowserControl.LocalStorage = LocalStorageCreator.CreateCameraAssistantSet();
        webBrowserControl.SetCredentials(credentials);
        webBrowserControl.SecurityOptions = DeviceHelper.GetBrowserSecurityOptionsForDevice(device);
        webBrowserControl.LoadPage(UrlHandler.GetCameraSettingsUrl(device));

        // Add to cache and always remove the oldest browser if needed
        webBrowserCache.Enqueue(new KeyValuePair<Device, WebBrowserControl>(device, webBrowserControl));
        // With a limit of 5, creating the sixth browser dequeues and disposes the first one
        // created.
        if (webBrowserCache.Count > browserCacheSize)
          webBrowserCache.Dequeue().Value.Dispose();
      }

      return webBrowserControl;
    }
  }
}
