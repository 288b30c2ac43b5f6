/*
 * WPF user control that shows a snapshot for a device. The Camera dependency property forwards
 * each new value to a lazily created SnapshotViewModel, which fetches the image, and Dispose stops
 * any retrieval in progress.
 */
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using Telvonex.ApplicationTracking;

namespace CameraAssistantExtension.SiteDesigner.UI.DevicePairing
{
    /// <summary>
    /// Interaction logic for SnapshotView.xaml
    /// </summary>
    internal partial class SnapshotView : UserControl, IDisposable
    {
        /// <summary>
        /// The property-changed callback is the only path that passes a bound device on to the view
        /// model.
        /// </summary>
        public static readonly DependencyProperty CameraProperty = DependencyProperty.Register("Camera", typeof(Device), typeof(SnapshotView), new FrameworkPropertyMetadata(null, OnCameraChanged));

        private SnapshotViewModel model;

        public SnapshotView()
        {
            this.InitializeComponent();
            this.DataContext = this.ViewModel;
        }

        public SnapshotViewModel ViewModel
        {
            get
            {
                if (this.model == null)
                {
                    this.model = new SnapshotViewModel();
                }

                return this.model;
            }
        }

        public Device Camera
        {
            get => (Device)this.GetValue(CameraProperty);
            set
            {
                this.SetValue(CameraProperty, value);
            }
        }

        public void Dispose()
        {
            // The constructor has already created the model through ViewModel, so it is not null
            // here.
            this.model.Dispose();
        }

        private static void OnCameraChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The callback is static, so the control instance has to be recovered from the
                // dependency object.
                if (dependencyObject is SnapshotView control)
                {
                    var device = control.Camera;
                    // The view model ignores null, so clearing Camera leaves the last device and
                    // snapshot in place.
                    control.ViewModel.Camera = device;
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
