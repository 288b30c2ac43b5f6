using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// A file name box with a browse button. The box shows FullFilename, or DefaultText while no
    /// file is chosen; the browse button's dialog sets FullFilename (two-way by default).
    /// </summary>
    public class FileSelector : UserControl
    {
        public static readonly DependencyProperty DefaultTextProperty =
            DependencyProperty.Register("DefaultText", typeof(string), typeof(FileSelector), new FrameworkPropertyMetadata(string.Empty, OnTextChanged));

        public static readonly DependencyProperty FullFilenameProperty =
            DependencyProperty.Register("FullFilename", typeof(string), typeof(FileSelector), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

        public static readonly DependencyProperty SelectButtonTextProperty =
            DependencyProperty.Register("SelectButtonText", typeof(string), typeof(FileSelector), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(FileSelector), new FrameworkPropertyMetadata(false));

        private readonly TextBox fileNameTextBox;

        public FileSelector()
        {
            fileNameTextBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            fileNameTextBox.SetBinding(TextBox.IsReadOnlyProperty, new Binding(nameof(IsReadOnly)) { Source = this });
            fileNameTextBox.LostFocus += (s, e) =>
            {
                if (!IsReadOnly && fileNameTextBox.Text != DefaultText)
                {
                    FullFilename = fileNameTextBox.Text;
                }
            };

            var selectButton = new Button { Margin = new Thickness(5, 0, 0, 0), Padding = new Thickness(8, 0, 8, 0) };
            selectButton.SetBinding(ContentProperty, new Binding(nameof(SelectButtonText)) { Source = this });
            selectButton.Click += SelectButton_Click;

            var panel = new DockPanel();
            DockPanel.SetDock(selectButton, Dock.Right);
            panel.Children.Add(selectButton);
            panel.Children.Add(fileNameTextBox);
            Content = panel;
        }

        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { SetValue(DefaultTextProperty, value); }
        }

        public string FullFilename
        {
            get { return (string)GetValue(FullFilenameProperty); }
            set { SetValue(FullFilenameProperty, value); }
        }

        public string SelectButtonText
        {
            get { return (string)GetValue(SelectButtonTextProperty); }
            set { SetValue(SelectButtonTextProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = (FileSelector)d;
            selector.fileNameTextBox.Text = string.IsNullOrEmpty(selector.FullFilename) ? selector.DefaultText : selector.FullFilename;
        }

        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new OpenFileDialog { FileName = FullFilename ?? string.Empty, CheckFileExists = true };
                if (dialog.ShowDialog(Window.GetWindow(this)) == true)
                {
                    FullFilename = dialog.FileName;
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
