/*
 * View model for an information or error panel. The title, description and error type are fixed at
 * construction, along with an optional action command, its label and its icon. ErrorDetails is the
 * one settable text, and ShowError raises change notifications through SetProperty. The view binds
 * ToggleErrorDetailsCommand, which flips ShowError to show or hide the details.
 */
using System;
using System.Windows.Input;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI.Wpf.AttachedProperties;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace CameraAssistantExtension.SecureEntry.Common.ViewModels
{
    internal class InfoViewVM : ObservableObject
    {
        private bool showError;

        /// <summary>
        /// Leaves every property at its default value: null text, no command and the default error
        /// type.
        /// </summary>
        public InfoViewVM()
        {
        }

        public InfoViewVM(string title, string description, SecureEntryErrorTypes errorType)
        {
            Title = title;
            Description = description;
            ErrorType = errorType;
        }

        /// <summary>
        /// Chains to the three-argument constructor first, then adds the action button's command,
        /// label and icon.
        /// </summary>
        public InfoViewVM(string title, string description, SecureEntryErrorTypes errorType, ICommand command, string commandName, Icons commandIcon) : this(title, description, errorType)
        {
            Command = command;
            CommandName = commandName;
            CommandIcon = commandIcon;
        }

        public string Title { get; }

        public string Description { get; }

        public SecureEntryErrorTypes ErrorType { get; }

        public string ErrorDetails { get; set; }

        public ICommand Command { get; }

        public string CommandName { get; }

        public Icons CommandIcon { get; }

        public bool ShowError
        {
            get => showError;
            set => SetProperty(ref showError, value);
        }

        /// <summary>
        /// True only for the Unknown error type; every other type counts as a specific error.
        /// </summary>
        public bool IsGenericError => ErrorType == SecureEntryErrorTypes.Unknown;

        /// <summary>
        /// A new RelayCommand is created on each read; every instance flips the same ShowError
        /// flag.
        /// </summary>
        public ICommand ToggleErrorDetailsCommand => new RelayCommand(ToggleError);

        private void ToggleError()
        {
            try
            {
                ShowError = !ShowError;
            }
            catch (Exception e)
            {
                // A failure while toggling is reported to the tracker instead of propagating into
                // the UI.
                Tracker.Instance.TrackException(e, "Error when trying to toggle error details.");
            }
        }
    }
}
