/*
 * Shows a text message inside a view item in place of the web view, bound through its own view
 * model.
 */
using CameraAssistantExtension.WebView.ViewModels;
using VideoOS.Platform.Client;

namespace CameraAssistantExtension.WebView.UI;

internal partial class ErrorMessageWpf : ViewItemWpfUserControl
{
    public ErrorMessageWpf(string message)
    {
        InitializeComponent();

        DataContext = ViewModel;

        // Replaces the view model's default text with the caller's message.
        ViewModel.ErrorText = message;
    }

    private ErrorMessageWpfVM viewModel;

    public ErrorMessageWpfVM ViewModel
    {
        get { return viewModel ??= new ErrorMessageWpfVM(); }
    }
}
