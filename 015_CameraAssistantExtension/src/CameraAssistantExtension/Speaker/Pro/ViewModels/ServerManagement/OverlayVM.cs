/*
 * Base view model for the server management overlays. It holds the visibility, loading flag and
 * title the overlays bind to, plus a Success event that subclasses raise through OnSuccess.
 * Deriving from ObservableValidator gives subclasses data-annotation validation.
 */
using System;
using System.Windows.Input;
using Telvonex.OptimizerCommon.Util;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace CameraAssistantExtension.Speaker.Pro.ViewModels.ServerManagement
{
    internal class OverlayVM : ObservableValidator
    {
        private bool isLoading;
        private bool show;

        public OverlayVM()
        {
        }

        public event EventHandler Success;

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

        /// <summary>
        /// A new command on each read; exceptions from Close are tracked and do not propagate.
        /// </summary>
        public virtual ICommand CancelCommand => new RelayCommand(() =>
        {
            try
            {
                Close();
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        });

        private string title;

        protected virtual void OnSuccess(EventArgs e)
        {
            Success?.Invoke(this, e);
        }

        protected virtual void Close()
        {
            if (IsLoading)
            {
                // Can't cancel.
                return;
            }

            Show = false;
        }
    }
}
