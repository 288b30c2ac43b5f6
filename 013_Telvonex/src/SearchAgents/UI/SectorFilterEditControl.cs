/*
 * Edits a sector as two sliders on the configuration's scale plus an invert check box, and keeps
 * them in step with a DoubleRangeFilterValue in both directions. Control changes reach the value
 * through UpdateFilterValue, and the value's Changed event reaches the controls through UpdateUI.
 * The isUpdating flag marks which direction is running, so neither write bounces back into the
 * other. Init dereferences FilterValue, so it must be set first. Close removes the handler that
 * Init added.
 */
using System;
using System.Windows.Controls;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.UI
{
    /// <summary>
    /// The from and to of a sector filter as two sliders; "invert" swaps them, so the sector goes
    /// the other way round the scale (e.g. 22 to 6 instead of 6 to 22).
    /// </summary>
    public class SectorFilterEditControl : SearchFilterEditControl
    {
        private readonly Slider from;
        private readonly Slider to;
        private readonly CheckBox invert;
        private bool isUpdating;

        public SectorFilterEditControl(SectorFilterConfiguration configuration)
        {
            from = NewSlider(configuration);
            to = NewSlider(configuration);
            invert = new CheckBox { Content = Properties.Resources.SectorRangeInvert };
            invert.Checked += (s, e) => UpdateFilterValue();
            invert.Unchecked += (s, e) => UpdateFilterValue();
            var panel = new StackPanel();
            panel.Children.Add(from);
            panel.Children.Add(to);
            panel.Children.Add(invert);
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

        private Slider NewSlider(SectorFilterConfiguration configuration)
        {
            // Snapping to ticks every StepSize lets the sliders take only whole steps from
            // Minimum; for example, 0 to 24 with step 1 gives whole hours only.
            var slider = new Slider
            {
                Minimum = configuration.MinValue,
                Maximum = configuration.MaxValue,
                SmallChange = configuration.StepSize,
                TickFrequency = configuration.StepSize,
                IsSnapToTickEnabled = true
            };
            slider.ValueChanged += (s, e) => UpdateFilterValue();
            return slider;
        }

        private void UpdateUI()
        {
            if (FilterValue is DoubleRangeFilterValue value)
            {
                isUpdating = true;
                // A Low above High stands for an inverted sector. For example, Low 22 and High 6
                // checks invert and puts from on 6 and to on 22. The control events fired here
                // return early because isUpdating is set.
                invert.IsChecked = value.Low > value.High;
                from.Value = Math.Min(value.Low, value.High);
                to.Value = Math.Max(value.Low, value.High);
                isUpdating = false;
            }
        }

        private void UpdateFilterValue()
        {
            if (!isUpdating && FilterValue is DoubleRangeFilterValue value)
            {
                // isUpdating stays set while Low and High are written one after the other, so a
                // Changed event between the two writes does not reload the sliders from a
                // half-written range.
                isUpdating = true;
                // The sliders may cross, so the smaller one is taken as low. For example, from 20
                // and to 8 gives low 8, high 20; with invert checked, the value becomes Low 20,
                // High 8.
                double low = Math.Min(from.Value, to.Value), high = Math.Max(from.Value, to.Value);
                value.Low = invert.IsChecked == true ? high : low;
                value.High = invert.IsChecked == true ? low : high;
                isUpdating = false;
            }
        }

        private void FilterValue_Changed(object sender, EventArgs e)
        {
            if (!isUpdating)
            {
                UpdateUI();
            }
        }
    }
}
