/*
 * Shows a TagFilterConfiguration's options as toggle buttons, each carrying its option's Guid in
 * Tag, and syncs their pressed state with a SelectionFilterValue. Pressing or releasing a button
 * writes the ids of all pressed buttons. The value's Changed event reloads every button from
 * SelectedIds. Init needs FilterValue set; Close removes its handler.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.UI
{
    /// <summary>
    /// The options of a tag filter as toggle buttons; the pressed ones are the selection. With the
    /// drop down button the options are listed only while it is pressed.
    /// </summary>
    public class TagFilterEditControl : SearchFilterEditControl
    {
        private readonly TagFilterConfiguration configuration;
        private readonly WrapPanel tags = new WrapPanel();
        private bool isUpdating;

        public TagFilterEditControl(TagFilterConfiguration configuration)
        {
            this.configuration = configuration;
            var panel = new StackPanel();
            if (configuration.DropDownButtonEnabled)
            {
                // A null Watermark gives an empty caption. The options start collapsed and show
                // only while this button is pressed.
                var dropDown = new ToggleButton { Content = configuration.Watermark ?? string.Empty };
                dropDown.Checked += (s, e) => tags.Visibility = System.Windows.Visibility.Visible;
                dropDown.Unchecked += (s, e) => tags.Visibility = System.Windows.Visibility.Collapsed;
                tags.Visibility = System.Windows.Visibility.Collapsed;
                panel.Children.Add(dropDown);
            }

            foreach (var option in configuration.Items)
            {
                var button = new ToggleButton { Content = option.Description, Tag = option.Id, Margin = new System.Windows.Thickness(2) };
                button.Checked += (s, e) => UpdateFilterValue();
                button.Unchecked += (s, e) => UpdateFilterValue();
                tags.Children.Add(button);
            }

            panel.Children.Add(tags);
            Content = panel;
        }

        public override void Init()
        {
            FilterValue.Changed += FilterValue_Changed;
            UpdateUI();
        }

        public override void Close()
        {
            FilterValue.Changed -= FilterValue_Changed;
        }

        private void UpdateUI()
        {
            if (FilterValue is SelectionFilterValue value)
            {
                isUpdating = true;
                foreach (var button in tags.Children.OfType<ToggleButton>())
                {
                    // The unboxing cast relies on Tag holding the option's Guid. isUpdating stops
                    // the Checked and Unchecked events raised here from writing back.
                    button.IsChecked = value.SelectedIds.Contains((Guid)button.Tag);
                }
                isUpdating = false;
            }
        }

        private void UpdateFilterValue()
        {
            if (!isUpdating && FilterValue is SelectionFilterValue value)
            {
                // The whole selection is sent each time: pressing a third button sends all three
                // ids, not only the new one.
                value.SetSelectedIds(tags.Children.OfType<ToggleButton>().Where(b => b.IsChecked == true).Select(b => (Guid)b.Tag));
            }
        }

        private void FilterValue_Changed(object sender, EventArgs e)
        {
            // This runs even during a write. If SetSelectedIds raises Changed, each button is set
            // to the state it already has, which raises no toggle event.
            UpdateUI();
        }
    }
}
