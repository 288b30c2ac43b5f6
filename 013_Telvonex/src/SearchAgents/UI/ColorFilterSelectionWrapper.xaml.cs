/*
 * Shows a filter's colour choices as checkboxes and keeps them in sync with a SelectionFilterValue
 * in both directions. Only checkboxes whose Tag parses to a Guid listed in the configured options
 * are shown. Ticking or unticking one adds or removes that Guid in the filter value's selected
 * ids. In the other direction, Changed notifications on the filter value (attached between Init
 * and Close) and the loader's Loaded event copy the selection back into the checkboxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.SearchAgents.Filters;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.UI
{
    public partial class ColorFilterSelectionWrapper
    {
        /// <summary>
        /// Allowed colour options from the configuration; a checkbox whose id is not found here is
        /// hidden and ignored when toggled.
        /// </summary>
        private readonly List<FilterOption> colorOptions;

        public ColorFilterSelectionWrapper(ColorFilterConfiguration config)
        {
            // Assigned before InitializeComponent and InitColors, because InitColors reads it to
            // decide each checkbox's visibility.
            this.colorOptions = config.Options;
            this.InitializeComponent();
            this.InitColors();
        }

        public override void Init()
        {
            // Paired with Close, which detaches the same handler.
            this.FilterValue.Changed += this.FilterValue_Changed;
        }

        public override void Close()
        {
            this.FilterValue.Changed -= this.FilterValue_Changed;
        }

        [Localizable(false)]
        private void InitColors()
        {
            // Brushes are stored in the control's resource dictionary under fixed keys, built from
            // the shared palette colours.
            this.Resources ["Brush.Red"] = new SolidColorBrush(DraraDex.Red.ToMediaColor());
            this.Resources ["Brush.Green"] = new SolidColorBrush(DraraDex.Green.ToMediaColor());
            this.Resources ["Brush.Blue"] = new SolidColorBrush(DraraDex.Blue3.ToMediaColor());
            this.Resources ["Brush.Yellow"] = new SolidColorBrush(DraraDex.Yellow4.ToMediaColor());
            this.Resources ["Brush.Gray"] = new SolidColorBrush(DraraDex.Grey5.ToMediaColor());
            this.Red.ToolTip = OptimizerCommon.Properties.Resources.ColorRed;
            this.Green.ToolTip = OptimizerCommon.Properties.Resources.ColorGreen;
            this.Blue.ToolTip = OptimizerCommon.Properties.Resources.ColorBlue;
            this.Yellow.ToolTip = OptimizerCommon.Properties.Resources.ColorYellow;
            this.White.ToolTip = OptimizerCommon.Properties.Resources.ColorWhite;
            this.Gray.ToolTip = OptimizerCommon.Properties.Resources.ColorGray;
            this.Black.ToolTip = OptimizerCommon.Properties.Resources.ColorBlack;
            this.Beige.ToolTip = OptimizerCommon.Properties.Resources.ColorBeige;

            // colorOptions is the defined selection from filter config.
            // For each color box; Check if colorOptions contains a guid. Else hide that element.
            foreach (var viewbox in this.ColorOptionsPanel.Children.OfType<Viewbox>())
            {
                // Each Viewbox in the panel must wrap a CheckBox; any other child makes this cast
                // throw.
                var checkbox = (CheckBox)viewbox.Child;
                viewbox.Visibility = this.TryGetColorFilterIdFromCheckBox(checkbox, out var id) &&
                                     this.colorOptions.Any(c => c.Id == id)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        private void UpdateUI()
        {
            // Nothing is updated unless the filter value is a SelectionFilterValue.
            if (this.FilterValue is SelectionFilterValue filterValue)
            {
                foreach (var viewbox in this.ColorOptionsPanel.Children.OfType<Viewbox>())
                {
                    var checkbox = (CheckBox)viewbox.Child;
                    if (this.TryGetColorFilterIdFromCheckBox(checkbox, out var colorId))
                    {
                        // Each checkbox is ticked exactly when its Guid is among the selected ids;
                        // checkboxes whose tag does not parse keep their state.
                        checkbox.IsChecked = filterValue.SelectedIds.Any(c => c.Equals(colorId));
                    }
                }
            }
        }

        private void UpdateFilterValue(Guid colorId, bool isAdd)
        {
            // Ids that are not among the configured options are ignored.
            var checkedColor = this.colorOptions.FirstOrDefault(c => c.Id.Equals(colorId));
            if (checkedColor != null)
            {
                if (this.FilterValue is SelectionFilterValue filterValue)
                {
                    var selectedIds = filterValue.SelectedIds.ToList();

                    // Adding skips an id that is already present, and removing drops every copy;
                    // for example, selected {A} with A unticked becomes {}.
                    if (isAdd && !filterValue.SelectedIds.Any(c => c.Equals(checkedColor.Id)))
                    {
                        selectedIds.Add(checkedColor.Id);
                    }
                    else if (!isAdd)
                    {
                        selectedIds.RemoveAll(c => c.Equals(checkedColor.Id));
                    }

                    // The whole id list is replaced rather than edited in place.
                    filterValue.SetSelectedIds(selectedIds);
                }
            }
        }

        private bool TryGetColorFilterIdFromCheckBox(CheckBox checkBox, out Guid id)
        {
            // A null tag, or one that is not Guid text, gives false and an empty id.
            return Guid.TryParse((string)checkBox.Tag, out id);
        }

        private void ColorCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                if (this.TryGetColorFilterIdFromCheckBox((CheckBox)sender, out var colorId))
                {
                    // An indeterminate (null) IsChecked counts as unchecked, so the colour is
                    // removed.
                    this.UpdateFilterValue(colorId, ((CheckBox)sender).IsChecked.GetValueOrDefault());
                }
            }
        }

        private void ColorPickerLoader_Loaded(object sender, RoutedEventArgs e)
        {
            // Syncs the checkboxes once the loader has loaded, covering a selection that was set
            // before any Changed event.
            this.UpdateUI();
        }

        private void FilterValue_Changed(object sender, EventArgs e)
        {
            this.UpdateUI();
        }
    }
}
