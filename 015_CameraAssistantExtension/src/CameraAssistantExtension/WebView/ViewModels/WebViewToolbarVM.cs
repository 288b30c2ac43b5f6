/*
 * Holds the toolbar's bindable state: the zoom readout, whether the toolbar is expanded, shown or
 * maximized. Zoom starts at 100 until the web view supplies its value.
 */
using System.ComponentModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using VideoOS.Platform;

namespace CameraAssistantExtension.WebView.ViewModels;

internal class WebViewToolbarVM : ObservableObject
{
    public WebViewToolbarVM()
    {
        // Skips the client lookup in the designer, where the toolbar stays hidden. At run time,
        // visibility starts from whether the workspace is in the Normal state.
        if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
        {
            isVisible = ClientControl.Instance.WorkSpaceState == WorkSpaceState.Normal;
        }
    }

    private int zoomPercentage = 100;

    public int ZoomPercentage
    {
        get => zoomPercentage;
        set => SetProperty(ref zoomPercentage, value);
    }

    private bool isExpanded;

    public bool IsExpanded
    {
        get => isExpanded;
        set => SetProperty(ref isExpanded, value);
    }


    private bool isVisible;

    public bool IsVisible
    {
        get => isVisible;
        set => SetProperty(ref isVisible, value);
    }

    private bool webViewMaximized;

    public bool IsWebViewMaximized
    {
        get => webViewMaximized;
        set => SetProperty(ref webViewMaximized, value);
    }
}
