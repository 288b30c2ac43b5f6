/*
 * Holds the text for a confirmation overlay. Its confirm command hides the overlay and then raises
 * OnConfirm with null event args.
 */
using System;

using System.Windows.Input;

using CommunityToolkit.Mvvm.Input;

namespace CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement
{
    internal class ConfirmOverlayVM : OverlayVM
    {
        private string message;

        public ConfirmOverlayVM()
        {
        }

        public event EventHandler OnConfirm;

        public string Message
        {
            get => message;
            set => SetProperty(ref message, value);
        }

        public ICommand ConfirmCommand
        {
            get
            {
                // A new RelayCommand is built on each read. Show is cleared before OnConfirm runs,
                // so handlers already see the overlay hidden.
                return new RelayCommand(() =>
                {
                    Show = false;
                    OnConfirm?.Invoke(this, null);
                });
            }
        }
    }
}
