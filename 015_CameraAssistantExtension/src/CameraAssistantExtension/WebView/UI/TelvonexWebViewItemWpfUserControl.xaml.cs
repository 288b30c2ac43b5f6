/*
 * Places the browser control inside the view item and runs a separate toolbar window on top of it.
 * The constructor hosts the WinForms browser, creates the toolbar, and then hooks up the events.
 * After the first Loaded, the toolbar window is given the client window as its owner and shown.
 * From then on, every move of the client window and every resize of this control places the
 * toolbar again in screen space. Workspace state messages hide the web view and toolbar outside
 * the Normal state. Close removes each subscription made at start-up.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using CameraAssistantExtension.WebView.ViewModels;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace CameraAssistantExtension.WebView.UI;

internal partial class TelvonexWebViewItemWpfUserControl
{
    private Window currentWindow;
    /// <summary>
    /// Captured at construction, so the first message only counts when the state has really
    /// changed.
    /// </summary>
    private WorkSpaceState currentWorkSpaceState = ClientControl.Instance.WorkSpaceState;
    private object workSpaceStateChangedReceiver;

    private TelvonexWebViewWpfItemUserControlVM viewModel;
    private bool hidden;

    private bool isMaximized = false;

    public TelvonexWebViewItemWpfUserControl(string savedAddress, string savedZoomSetting)
    {
        InitializeComponent();
        DataContext = ViewModel;

        // Must run before CreateToolbar, which reads the zoom from the browser control, and before
        // InitEventListeners, which subscribes to the toolbar's button.
        SetupWebView(savedAddress, savedZoomSetting);
        ViewModel.CreateToolbar();

        InitEventListeners();
    }

    public TelvonexWebViewWpfItemUserControlVM ViewModel
    {
        get { return viewModel ??= new TelvonexWebViewWpfItemUserControlVM(); }
    }

    public override bool ShowToolbar => false;

    /// <summary>
    /// The toolbar is a separate window, so it has to be hidden on its own, apart from the web
    /// view.
    /// </summary>
    public override bool Hidden
    {
        get => hidden;
        set
        {
            hidden = value;
            ViewModel.ShowWebView = !value;
            ViewModel.WebViewToolbar.ViewModel.IsVisible = !value;
        }
    }

    /// <summary>
    /// Raises a maximize or restore request only when the value changes. Setting the current value
    /// again does nothing.
    /// </summary>
    public bool IsMaximized
    {
        get => isMaximized;
        set
        {
            if (value != isMaximized)
            {
                if (value)
                {
                    FireMaximizeRequestEvent();
                }
                else
                {
                    FireRestoreRequestEvent();
                }

                isMaximized = value;
            }
        }
    }

    public override void Close()
    {
        try
        {
            EnvironmentManager.Instance.UnRegisterReceiver(workSpaceStateChangedReceiver);

            // Closing the browser raises its OnClose event, which lets the manager save the
            // address and zoom before the toolbar goes away.
            ViewModel.WebViewWinFormsUserControl.Close();
            ViewModel.DisposeToolbar();

            if (currentWindow != null)
            {
                currentWindow.LocationChanged -= Window_LocationChanged;
            }

            SizeChanged -= ViewItemWpfUserControl_SizeChanged;
        }
        catch (Exception e)
        {
            Tracker.Instance.TrackException(e);
        }
    }

    private void SetupWebView(string savedAddress, string savedZoomSetting)
    {
        var telvonexWebViewItemUserControl = new TelvonexWebViewUserControl(savedAddress, savedZoomSetting);
        WebViewWinFormsHost.Child = telvonexWebViewItemUserControl;
        ViewModel.SetWebViewWinFormsUserControl(telvonexWebViewItemUserControl, ClientControl.Instance.WorkSpaceState == WorkSpaceState.Normal);
    }

    private void InitEventListeners()
    {
        ClientControl.Instance.RegisterUIControlForAutoTheming(this);
        workSpaceStateChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(WorkSpaceStateChangedIndicationHandler, new MessageIdFilter(MessageId.SmartClient.WorkSpaceStateChangedIndication));
        Loaded += ViewItemWpfUserControl_Loaded;
        SizeChanged += ViewItemWpfUserControl_SizeChanged;
        ViewModel.WebViewToolbar.buttonMaximize.Click += ButtonMaximize_Click;
    }

    /// <summary>
    /// PointToScreen gives device pixels, while the toolbar's Left and Top are in
    /// device-independent units. At 150% scaling, a screen point of (300, 150) becomes (200, 100).
    /// The toolbar then takes this control's size, so it covers the control exactly.
    /// </summary>
    private void SetToolbarPosition()
    {
        var screenPosition = PointToScreen(new Point(0.0, 0.0));
        var transformToDevice = PresentationSource.FromVisual(this);
        var relativePosition = transformToDevice.CompositionTarget.TransformFromDevice.Transform(screenPosition);

        ViewModel.WebViewToolbar.Left = relativePosition.X;
        ViewModel.WebViewToolbar.Top = relativePosition.Y;
        ViewModel.WebViewToolbar.Width = ActualWidth;
        ViewModel.WebViewToolbar.Height = ActualHeight;
    }

    private object WorkSpaceStateChangedIndicationHandler(Message message, FQID destination, FQID sender)
    {
        try
        {
            if (message != null)
            {
                // The message carries the new WorkSpaceState as its data.
                WorkSpaceState workSpaceState = (WorkSpaceState) message.Data;
                if (workSpaceState != currentWorkSpaceState)
                {
                    currentWorkSpaceState = workSpaceState;
                    // The web view shows only in the Normal workspace state. The toolbar also
                    // stays hidden while the item itself is Hidden.
                    bool isVisible = currentWorkSpaceState == WorkSpaceState.Normal;
                    ViewModel.ShowWebView = isVisible;
                    ViewModel.WebViewToolbar.ViewModel.IsVisible = isVisible && !Hidden;
                    ViewModel.WebViewToolbar.ViewModel.IsExpanded = isVisible && !Hidden;
                }
            }

        }
        catch (Exception ex)
        {
            Tracker.Instance.TrackException(ex, "Unhandled Exception at ApplicationModeChangedMessage");
        }
        return null;
    }

    private void ViewItemWpfUserControl_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            // Unsubscribes first, so the owner setup and Show run only on the first load.
            Loaded -= ViewItemWpfUserControl_Loaded;
            currentWindow = Window.GetWindow(this);
            if (currentWindow != null)
            {
                currentWindow.LocationChanged += Window_LocationChanged;

                var owner = new System.Windows.Interop.WindowInteropHelper(currentWindow).Handle;
                // Makes the client window the owner of the toolbar window, so the toolbar belongs
                // to that window rather than standing alone.
                new System.Windows.Interop.WindowInteropHelper(ViewModel.WebViewToolbar).Owner = owner;

                ViewModel.WebViewToolbar.Show();
            }
            else
            {
                Log.Error("WebView: Couldn't find current window. No toolbar will be available");
            }
        }
        catch (Exception ex)
        {
            Tracker.Instance.TrackException(ex);
        }
    }

    private void Window_LocationChanged(object sender, EventArgs e)
    {
        try
        {
            SetToolbarPosition();
        }
        catch (Exception ex)
        {
            Tracker.Instance.TrackException(ex, "Error when setting toolbar window position");
        }
    }

    private void ViewItemWpfUserControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        try
        {
            SetToolbarPosition();
        }
        catch (Exception ex)
        {
            Tracker.Instance.TrackException(ex, "Error when setting toolbar window position");
        }
    }

    private void ButtonMaximize_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // The toolbar is given the new state before the toggle. The toggle then raises the
            // matching maximize or restore request.
            ViewModel.WebViewToolbar.ViewModel.IsWebViewMaximized = !IsMaximized;
            IsMaximized = !IsMaximized;
        }
        catch (Exception ex)
        {
            Tracker.Instance.TrackException(ex, "Error when maximizing web view");
        }
    }
}
