namespace CameraAssistantExtension.SecureEntry.Management.ViewModels
{
    using CameraAssistantExtension.Properties;
    using CameraAssistantExtension.SecureEntry.Common;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using System;
    using System.Windows.Input;

    /// <summary>
    /// VM class for the info view control. Represents an information view with a title, subtitle, error handling,
    /// and a toggle for detailed error information.
    /// </summary>
    internal class InfoViewVM : ObservableObject
    {
        private bool showError;
        private bool isLoading;

        /// <summary>
        /// Initializes a new instance of the InfoViewVM class for the welcome view.
        /// </summary>
        /// <param name="isLoading">A flag to indicate whether the item is loading.</param>
        public InfoViewVM(bool isLoading)
        {
            // The welcome view shows the plugin name and description, not an error.
            this.IsLoading = isLoading;
            this.Title = Resources.SecureEntryConfigurationNodeName;
            this.SubTitle = string.Format(Resources.SecureEntryDescription, Resources.SecureEntryConfigurationNodeName);
            this.IsError = false;
        }

        /// <summary>
        /// Initializes a new instance of the InfoViewVM class with a customized error message.
        /// </summary>
        /// <param name="errorTitle">The title of the error to display.</param>
        /// <param name="errorDescription">The description for the error.</param>
        /// <param name="errorType">Specifies the error type that has occured.</param>
#pragma warning disable CA1062 // Validate arguments of public methods
        public InfoViewVM(string errorTitle, string errorDescription, SecureEntryErrorTypes errorType)
#pragma warning restore CA1062 // Validate arguments of public methods
        {
            // The error views are shared static instances, so ErrorDetails is overwritten each
            // time one is shown.
            this.Title = errorTitle;
            this.SubTitle = errorDescription;
            this.ErrorType = errorType;
            this.IsError = true;
        }

        /// <summary>
        /// Gets the title of the info view.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Gets the subtitle of the info view.
        /// </summary>
        public string SubTitle { get; }

        /// <summary>
        /// Gets the value indicating whether the info view is in error state.
        /// </summary>
        public bool IsError { get; }

        /// <summary>
        /// Gets the error type.
        /// </summary>
        public SecureEntryErrorTypes ErrorType { get; }

        /// <summary>
        /// Gets or sets the detailed error information.
        /// </summary>
        public string ErrorDetails { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the error details should be toggled
        /// between hidden and visible.
        /// </summary>
        public bool ShowError
        {
            get => this.showError;
            set => this.SetProperty(ref this.showError, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the info view should show a loading UI element.
        /// </summary>
        public bool IsLoading
        {
            get => this.isLoading;
            set => this.SetProperty(ref this.isLoading, value);
        }

        /// <summary>
        /// Gets a command that when called toggles error details in/out of view.
        /// </summary>
        public ICommand ToggleErrorDetailsCommand
        {
            // A new command is created on every read; it holds no state, so a binding that reads
            // it again still behaves the same.
            get => new RelayCommand(() =>
            {
                try
                {
                    // Bound toggle; exceptions are tracked so a failed toggle does not take down
                    // the view.
                    this.ShowError = !this.ShowError;
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex, "Error When Trying To Toggle Error Details.");
                }
            });
        }
    }
}
