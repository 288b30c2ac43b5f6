/*
 * Code-behind for a WPF user control that creates its view model on first access and sets it as
 * the data context, so the markup's bindings resolve against that one instance.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using CameraAssistantExtension.Speaker.Pro.ViewModels;

namespace CameraAssistantExtension.Speaker.Pro.UI
{
    /// <summary>
    /// Interaction logic for AudioManagerProWpfUserControl.xaml
    /// </summary>
    internal partial class AudioManagerProWpfUserControl : UserControl
    {
        private AudioManagerProVM vm;

        public AudioManagerProWpfUserControl()
        {
            InitializeComponent();
            DataContext = VM;
        }

        public AudioManagerProVM VM
        {
            // Created on first read; every later read returns the same instance.
            get { return vm ?? (vm = new AudioManagerProVM()); }
        }
    }
}
