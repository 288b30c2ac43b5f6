/*
 * Shows a row of TabButtons supplied by SetTabs and treats the first button whose IsSelected is
 * true as the selection. A click on a different button moves the selection and raises
 * SelectedChanged. Selecting through SelectedData or SetTabs changes the buttons without raising
 * that event. Each button carries a Data object that callers use to look up or select a tab.
 */
using Telvonex.OptimizerCommon.UI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CameraAssistantExtension.ListManagement.LicensePlate.UI {
    internal partial class TabButtonBar : UserControl, ISupportTheme {
        private const int ButtonMargin = 5;

        public TabButtonBar() {
            InitializeComponent();
        }

        public event EventHandler SelectedChanged;

        /// <summary>
        /// Setting a value that matches no button's Data leaves no tab selected.
        /// </summary>
        public object SelectedData {
            get => SelectedButton?.Data;
            set {
                if (SelectedButton != null) {
                    SelectedButton.IsSelected = false;
                }

                var button = GetTabButton(value);
                if (button != null) {
                    button.IsSelected = true;
                }
            }
        }

        private TabButton SelectedButton => tabPanel.Controls.OfType<TabButton>().FirstOrDefault(tb => tb.IsSelected);

        public TabButton GetTabButton(object data) {
            return tabPanel.Controls.OfType<TabButton>().FirstOrDefault(tb => tb?.Data?.Equals(data) == true);
        }

        /// <summary>
        /// The list must hold at least one button, because First() is called on it.
        /// </summary>
        public void SetTabs(List<TabButton> tabButtons) {
            tabPanel.Controls.Clear();
            tabPanel.ColumnStyles.Clear();

            foreach (TabButton tabButton in tabButtons) {
                // Every column gets the same percent weight, so the buttons share the width
                // evenly.
                tabPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 0.5f));

                // Inner buttons get 5 pixels on each side, so neighbours sit 10 apart while the
                // outer edges stay flush.
                var leftMargin = tabButton == tabButtons.First() ? 0 : ButtonMargin;
                var rightMargin = tabButton == tabButtons.Last() ? 0 : ButtonMargin;
                tabButton.Margin = new Padding(leftMargin, 0, rightMargin, 0);
                tabButton.Dock = DockStyle.Top;

                tabButton.Selected += Button_Selected;
                tabPanel.Controls.Add(tabButton);
            }

            tabButtons.First().IsSelected = true;
        }

        public void ApplyTheme(Theme theme) {
            foreach (var child in tabPanel.Controls.OfType<ISupportTheme>()) {
                child.ApplyTheme(theme);
                // The blue line is recoloured inside the loop, so it keeps its old colour when no
                // child supports theming.
                blueLine.BackColor = theme.SelectedBackColor;
            }
        }

        private void Button_Selected(object sender, EventArgs e) {

            if (sender is TabButton button) {
                var selectedButton = SelectedButton;
                if (button != selectedButton) {
                    if (selectedButton != null) {
                        selectedButton.IsSelected = false;
                    }
                    button.IsSelected = true;

                    SelectedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
