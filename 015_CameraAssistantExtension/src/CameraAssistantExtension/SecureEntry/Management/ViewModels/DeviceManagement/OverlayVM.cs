/*
 * Base for modal overlays: Show opens or closes it, IsLoading marks a running operation and Title
 * labels it, while ObservableValidator lets derived overlays validate their fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.Contracts;
using System.Windows.Input;
using CameraAssistantExtension.Common.Util;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement
{
    class OverlayVM : ObservableValidator
    {
        bool isLoading;
        bool show;
        string title;        

        public bool Show
        {
            get => show;
            set => SetProperty(ref show, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public ICommand CancelCommand
        {
            get => new RelayCommand(() =>
            {
                // Cancel is ignored while loading, so an add or update in progress cannot be
                // dismissed mid-call.
                if (!IsLoading)
                {
                    try
                    {
                        Show = false;
                    }
                    catch (Exception ex)
                    {
                        Tracker.Instance.TrackException(ex);
                    }
                }
            });
        }
    }
}
