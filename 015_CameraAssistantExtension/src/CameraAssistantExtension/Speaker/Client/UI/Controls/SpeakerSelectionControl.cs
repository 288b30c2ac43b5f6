/*
 * Builds its view in code instead of markup: a text block and a list box stacked in a panel, each
 * bound to this control's own dependency properties. Data comes in from the bound view model
 * through AvailableSpeakerList, FriendlyName, IsStale and ShowSpeakerSelection. It goes back out
 * only through the list box's SelectionChanged handler, which first writes SelectedSpeakerList and
 * then invokes SelectSpeakersCommand.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraAssistantExtension.Speaker.Client.UI.Controls
{
    /// <summary>
    /// The side panel's speaker choice: the friendly name of the chosen speakers (greyed when stale)
    /// above the list to choose from (one or several); SelectSpeakersCommand is run with the chosen
    /// speakers when the choice changes.
    /// </summary>
    public class SpeakerSelectionControl : UserControl
    {
        /// <summary>
        /// Every property except SelectSpeakersCommand is registered to bind two-way by default, so
        /// a binding written without a Mode still pushes changes back to its source.
        /// </summary>
        public static readonly DependencyProperty FriendlyNameProperty = DependencyProperty.Register(nameof(FriendlyName), typeof(string), typeof(SpeakerSelectionControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty IsStaleProperty = DependencyProperty.Register(nameof(IsStale), typeof(bool), typeof(SpeakerSelectionControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty AvailableSpeakerListProperty = DependencyProperty.Register(nameof(AvailableSpeakerList), typeof(IEnumerable), typeof(SpeakerSelectionControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectedSpeakerListProperty = DependencyProperty.Register(nameof(SelectedSpeakerList), typeof(IList), typeof(SpeakerSelectionControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// ShowSpeakerSelection defaults to true, so the list shows unless a binding turns it off.
        /// </summary>
        public static readonly DependencyProperty ShowSpeakerSelectionProperty = DependencyProperty.Register(nameof(ShowSpeakerSelection), typeof(bool), typeof(SpeakerSelectionControl), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty IsMultipleSelectionProperty = DependencyProperty.Register(nameof(IsMultipleSelection), typeof(bool), typeof(SpeakerSelectionControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// Registered without metadata, so it binds one-way by default and starts as null; while it
        /// is null, selection changes run no command.
        /// </summary>
        public static readonly DependencyProperty SelectSpeakersCommandProperty = DependencyProperty.Register(nameof(SelectSpeakersCommand), typeof(ICommand), typeof(SpeakerSelectionControl));

        private readonly ListBox speakerListBox = new ListBox();

        public SpeakerSelectionControl()
        {
            var nameText = new TextBlock();
            // Source = this makes these bindings read this control's properties instead of its
            // DataContext, which stays free for the caller's view model.
            nameText.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(FriendlyName)) { Source = this });
            nameText.SetBinding(OpacityProperty, new System.Windows.Data.Binding(nameof(IsStale)) { Source = this, Converter = new StaleOpacityConverter() });
            speakerListBox.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding(nameof(AvailableSpeakerList)) { Source = this });
            // When the value is false, BooleanToVisibilityConverter gives Collapsed rather than
            // Hidden, so the list takes no space under the name.
            speakerListBox.SetBinding(VisibilityProperty, new System.Windows.Data.Binding(nameof(ShowSpeakerSelection)) { Source = this, Converter = new BooleanToVisibilityConverter() });
            speakerListBox.SelectionChanged += SpeakerListBox_SelectionChanged;
            var panel = new StackPanel();
            panel.Children.Add(nameText);
            panel.Children.Add(speakerListBox);
            Content = panel;
        }

        public string FriendlyName { get => (string)GetValue(FriendlyNameProperty); set => SetValue(FriendlyNameProperty, value); }

        public bool IsStale { get => (bool)GetValue(IsStaleProperty); set => SetValue(IsStaleProperty, value); }

        public IEnumerable AvailableSpeakerList { get => (IEnumerable)GetValue(AvailableSpeakerListProperty); set => SetValue(AvailableSpeakerListProperty, value); }

        public IList SelectedSpeakerList { get => (IList)GetValue(SelectedSpeakerListProperty); set => SetValue(SelectedSpeakerListProperty, value); }

        public bool ShowSpeakerSelection { get => (bool)GetValue(ShowSpeakerSelectionProperty); set => SetValue(ShowSpeakerSelectionProperty, value); }

        public bool IsMultipleSelection { get => (bool)GetValue(IsMultipleSelectionProperty); set => SetValue(IsMultipleSelectionProperty, value); }

        public ICommand SelectSpeakersCommand { get => (ICommand)GetValue(SelectSpeakersCommandProperty); set => SetValue(SelectSpeakersCommandProperty, value); }

        private void SpeakerListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            speakerListBox.SelectionMode = IsMultipleSelection ? SelectionMode.Multiple : SelectionMode.Single;
            // A new list is built on each change, so the property always gets a different
            // reference and bound sources are notified; with nothing selected the list is empty,
            // not null.
            SelectedSpeakerList = speakerListBox.SelectedItems.Cast<object>().ToList();
            // Comparing with == true covers both a null command and CanExecute returning false; in
            // either case nothing runs.
            if (SelectSpeakersCommand?.CanExecute(SelectedSpeakerList) == true)
            {
                SelectSpeakersCommand.Execute(SelectedSpeakerList);
            }
        }

        private class StaleOpacityConverter : System.Windows.Data.IValueConverter
        {
            /// <summary>
            /// The pattern "is true" matches only a boxed true, so false and null both give full
            /// opacity.
            /// </summary>
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => value is true ? 0.5 : 1.0;

            /// <summary>
            /// Binding.DoNothing leaves the source untouched if the binding ever writes back, so an
            /// opacity change never sets IsStale.
            /// </summary>
            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => System.Windows.Data.Binding.DoNothing;
        }
    }
}
