/*
 * Backs the error message view with one bindable text, which starts as a resource default.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CameraAssistantExtension.WebView.ViewModels;

internal class ErrorMessageWpfVM : ObservableObject
{
    public ErrorMessageWpfVM()
    {
        ErrorText = Properties.Resources.WebViewOtherUser;
    }

    private string errorText;

    public string ErrorText
    {
        get => errorText;
        set { SetProperty(ref errorText, value); }
    }
}
