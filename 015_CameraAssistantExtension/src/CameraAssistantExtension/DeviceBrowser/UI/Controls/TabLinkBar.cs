/*
 * A row of text links in a flow panel, each TabLinkButton holding its TabLinkBarItem in Tag.
 * Unlike FlatTabControl it keeps the selected button in a field, finds buttons by reference only
 * and shows no content itself: owners react to OnTabLinkSelected and read SelectedTabLinkBarItem.
 * A click, forwarded as the button's MouseClick, goes through the SelectedTabLinkBarItem setter,
 * which deselects the old button, selects the new one and raises the event. The stored theme is
 * pushed to every existing button by ApplyTheme and to each new button as it is created.
 */
using Telvonex.OptimizerCommon.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    partial class TabLinkBar : UserControl, ISupportTheme
    {
        /// <summary>
        /// The button last selected through the setter; null until the first item is selected, or
        /// after selecting an item that has no button.
        /// </summary>
        private TabLinkButton selectedTabLinkButton;
        private Theme theme = new Theme();

        public TabLinkBar()
        {
            InitializeComponent();
        }

        public event EventHandler OnTabLinkSelected;

        public TabLinkBarItem SelectedTabLinkBarItem
        {
            get
            {
                // Reading this requires a current selection, since the field is used without a
                // null check.
                return (TabLinkBarItem) selectedTabLinkButton.Tag;
            }
            set
            {
                if (selectedTabLinkButton != null)
                {
                    // Setting the item that is already selected returns early, so
                    // OnTabLinkSelected is not raised again.
                    if (selectedTabLinkButton.Tag == value)
                        return;

                    selectedTabLinkButton.IsSelected = false;
                }
                // For an item with no button the old button is already deselected, so the
                // selection becomes empty and no event is raised.
                selectedTabLinkButton = FindButton(value);
                if (selectedTabLinkButton != null)
                {
                    selectedTabLinkButton.IsSelected = true;
                    if (OnTabLinkSelected != null)
                        OnTabLinkSelected(this, EventArgs.Empty);
                }
            }
        }

        public void ApplyTheme(Theme theme)
        {
            this.theme = theme;
            // The theme is kept so buttons created later by CreateButton use it as well.
            this.tabButtonsFlowLayoutPanel.BackColor = theme.BackColor;
            foreach (TabLinkButton button in this.tabButtonsFlowLayoutPanel.Controls)
            {
                button.ApplyTheme(theme);
            }
        }

        public void SetItems(IEnumerable<TabLinkBarItem> items)
        {
            this.tabButtonsFlowLayoutPanel.Controls.Clear();
            foreach (var item in items)
            {
                var button = CreateButton(item);
                tabButtonsFlowLayoutPanel.Controls.Add(button);
                // The first item becomes selected and raises OnTabLinkSelected, replacing any
                // earlier selection because its Tag differs; an empty sequence selects nothing.
                if (tabButtonsFlowLayoutPanel.Controls.Count == 1)
                    this.SelectedTabLinkBarItem = item;
            }
        }
        
        public void ShowItem(TabLinkBarItem item)
        {
            TabLinkButton button = FindButton(item);
            button.Show();
        }

        public void HideItem(TabLinkBarItem item)
        {
            TabLinkButton button = FindButton(item);
            // Hide sets Visible to false, so the loop below skips this button along with any
            // others already hidden.
            button.Hide();
            if (button.IsSelected)
            {
                TabLinkButton newButton = null;
                // Prefers the button whose TabIndex is one below the hidden one, otherwise the
                // first visible button; if none is visible the hidden button stays selected.
                foreach (TabLinkButton b in tabButtonsFlowLayoutPanel.Controls)
                {
                    if (!b.Visible)
                        continue;

                    if (b.TabIndex == button.TabIndex -1)
                    {
                        newButton = b;
                        break;
                    }

                    if (newButton == null)
                        newButton = b;
                }

                if (newButton != null)
                    SelectedTabLinkBarItem = (TabLinkBarItem)newButton.Tag;
            }
        }

        private TabLinkButton CreateButton(TabLinkBarItem item)
        {
            var button = new TabLinkButton();
            button.Label = item.Name;
            button.Tag = item;
            button.Anchor = AnchorStyles.Bottom;
            button.Margin = new Padding(10, 0, 10, 0);
            button.ApplyTheme(theme);
            // TabLinkButton re-raises clicks on its label and underline as its own MouseClick, so
            // this one handler covers all of them.
            button.MouseClick += TabLinkButton_MouseClick;
            return button;
        }

        private TabLinkButton FindButton(TabLinkBarItem value)
        {
            foreach (TabLinkButton b in tabButtonsFlowLayoutPanel.Controls)
            {
                // Matching is by reference, so callers must pass the same TabLinkBarItem objects
                // they gave to SetItems.
                if (b.Tag == value)
                    return b;
            }
            return null;
        }

        private void TabLinkButton_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                TabLinkButton button = (TabLinkButton)sender;
                this.SelectedTabLinkBarItem = (TabLinkBarItem)button.Tag;
            }
            catch (Exception exception)
            {
                // Exceptions are reported to the tracker instead of leaving the event handler.
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        [Localizable(false)]
        private void TabLinkBar_Load(object sender, EventArgs e)
        {
            // Placeholder items are added only in the designer, one with a long name, to preview
            // the layout.
            if (DesignMode)
            {
                SetItems(new List<TabLinkBarItem>()
                {
                    new TabLinkBarItem("Tab 1 (support long names)", null),
                    new TabLinkBarItem("Tab 2", null),
                    new TabLinkBarItem("Tab 3", null),
                });
            }
        }
    }
}
