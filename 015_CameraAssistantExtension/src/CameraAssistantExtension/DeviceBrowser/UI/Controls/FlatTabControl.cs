/*
 * Shows a horizontal strip of tab buttons above a content panel and swaps the panel's child
 * control to match the selected page. Each FlatTabControlButton in the strip carries its
 * FlatTabPage in Tag, so the strip's Controls collection is the only page list, and SelectedPage,
 * Pages, FindButton and HidePage all walk it in display order. A click on a button marks that
 * button selected and raises OnSelected, which comes back through the SelectedPage setter to clear
 * the other buttons, load that page's content and raise OnTabSelected. Hidden buttons are tracked
 * in a separate set, so hiding the selected page can move the selection to a neighbour that is
 * still shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    partial class FlatTabControl : UserControl, ISupportTheme
    {
        /// <summary>
        /// Palette that StyleButton uses for pages without their own Theme; ApplyTheme replaces it
        /// with one of two fixed grey palettes rather than storing the theme passed in.
        /// </summary>
        private Theme theme = new Theme();

        /// <summary>
        /// Buttons hidden through HidePage and not shown again; HidePage skips them when picking a
        /// new selection, and ClearPages empties the set together with the buttons.
        /// </summary>
        private readonly HashSet<FlatTabControlButton> hiddenButtons = new HashSet<FlatTabControlButton>();

        public FlatTabControl()
        {
            InitializeComponent();
            // Runs with a default Theme so the strip and content panel have their colors before
            // any page is added.
            ApplyTheme(theme);
        }

        public FlatTabControl(Telvonex.OptimizerCommon.UI.Theme theme)
        {
            InitializeComponent();
            ApplyTheme(theme);
        }

        /// <summary>
        /// Raised each time the SelectedPage setter runs, even for a page that was already
        /// selected, and only after the content panel has been updated.
        /// </summary>
        public event EventHandler OnTabSelected;

        public FlatTabPage SelectedPage
        {
            get
            {
                // Returns the page of the first selected button, or null when there are no buttons
                // or none is selected.
                foreach (FlatTabControlButton button in buttonFlowLayoutPanel.Controls)
                {
                    if (button.IsSelected)
                        return button.Tag as FlatTabPage;
                }
                return null;
            }
            set
            {
                // The value must match a page that already has a button, by reference or Id,
                // because the button found here is used without a null check.
                FlatTabControlButton button = FindButton(value);
                button.IsSelected = true;
                // Clears every other button, hidden ones included, so at most one stays selected.
                foreach (FlatTabControlButton b in buttonFlowLayoutPanel.Controls)
                {
                    if (b == button)
                        continue;
                    b.IsSelected = false;
                }
                UpdateContent(value);
                if (OnTabSelected != null)
                    OnTabSelected(this, EventArgs.Empty);
            }
        }

        public IEnumerable<FlatTabPage> Pages
        {
            get
            {
                var res = new List<FlatTabPage>();
                foreach (FlatTabControlButton button in buttonFlowLayoutPanel.Controls)
                {
                    res.Add((FlatTabPage) button.Tag);
                }
                return res;
            }
        }

        public void ApplyTheme(Theme theme)
        {
            // Only the background and ThemeHint of the given theme are used here; the button
            // colors come from the fixed palettes below.
            contentPanel.BackColor = theme.BackColor;

            if (theme.ThemeHint == ThemeHint.Dark)
            {
                buttonFlowLayoutPanel.BackColor = DraraDex.Grey8;
                this.theme = new Telvonex.OptimizerCommon.UI.Theme
                {
                    BackColor = DraraDex.Grey10,
                    ForeColor = DraraDex.Grey2,
                    SelectedBackColor = DraraDex.Grey9,
                    SelectedForeColor = DraraDex.Grey2
                };
            }
            else
            {
                buttonFlowLayoutPanel.BackColor = DraraDex.Grey4;
                this.theme = new Telvonex.OptimizerCommon.UI.Theme
                {
                    BackColor = DraraDex.Grey3,
                    ForeColor = DraraDex.Grey7,
                    SelectedBackColor = System.Drawing.Color.White,
                    SelectedForeColor = DraraDex.Grey7
                };
            }

            // Restyles existing buttons so a theme change also reaches pages added earlier; new
            // buttons pick up this.theme in CreateButton.
            foreach (FlatTabControlButton button in buttonFlowLayoutPanel.Controls)
            {
                StyleButton(button, button.Tag as FlatTabPage);
            }
        }

        public void SetPages(IEnumerable<FlatTabPage> pages)
        {
            ClearPages();
            foreach (FlatTabPage page in pages)
            {
                var button = this.CreateButton(page);
                button.Height = buttonFlowLayoutPanel.Height;
                buttonFlowLayoutPanel.Controls.Add(button);
                // The first page added becomes selected, which loads its content and raises
                // OnTabSelected; an empty sequence selects nothing and leaves the content panel
                // empty.
                if (buttonFlowLayoutPanel.Controls.Count == 1)
                    this.SelectedPage = page;
            }
        }

        public void UpdatePage(FlatTabPage page)
        {
            // Because FindButton also matches by Id, a new FlatTabPage object with the same Id
            // replaces the stored one in Tag; a page with no button is ignored.
            FlatTabControlButton button = this.FindButton(page);
            if (button != null)
            {
                button.Tag = page;
                button.Text = page.Name;
                button.Icon = page.Icon;
                // UpdateContent swaps the panel's child only if the page now returns a different
                // control.
                if (button.IsSelected)
                    UpdateContent(page);
            }
        }

        public void ClearPages()
        {
            contentPanel.Controls.Clear();
            buttonFlowLayoutPanel.Controls.Clear();
            hiddenButtons.Clear();
        }

        public void ShowPage(FlatTabPage page)
        {
            FlatTabControlButton button = this.FindButton(page);
            button.Show();
            hiddenButtons.Remove(button);
        }

        public void HidePage(FlatTabPage page)
        {
            FlatTabControlButton button = this.FindButton(page);
            button.Hide();
            hiddenButtons.Add(button);
            // Picking a replacement: with TabIndex values 0, 1, 2, hiding selected button 2 picks
            // button 1; hiding selected button 0 finds no TabIndex -1, so the first shown button,
            // 1, is kept. If every button is hidden, newButton stays null and the hidden button
            // stays selected.
            if (button.IsSelected)
            {
                FlatTabControlButton newButton = null;
                foreach (FlatTabControlButton b in buttonFlowLayoutPanel.Controls)
                {
                    if (b == button || hiddenButtons.Contains(b))
                        continue;

                    if (b.TabIndex == button.TabIndex - 1)
                    {
                        newButton = b;
                        break;
                    }

                    if (newButton == null)
                        newButton = b;
                }

                if (newButton != null)
                    SelectedPage = newButton.Tag as FlatTabPage;
            }
        }

        private void UpdateContent(FlatTabPage page)
        {
            // GetContent may build the control on first use; the page caches it afterwards.
            var content = page.GetContent();
            // Leaves the panel alone when this control is already shown, so reselecting a page
            // keeps its existing control and state.
            if (!contentPanel.Controls.Contains(content))
            {
                contentPanel.Controls.Clear();
                content.Dock = DockStyle.Fill;
                contentPanel.Controls.Add(content);
            }
        }

        private FlatTabControlButton FindButton(FlatTabPage page)
        {
            foreach (FlatTabControlButton b in buttonFlowLayoutPanel.Controls)
            {
                // Matches by reference first and then by Id, which is what lets UpdatePage take a
                // fresh page object for an existing tab.
                if (b.Tag == page || ((FlatTabPage)b.Tag).Id == page.Id)
                    return b;
            }
            return null;
        }

        private FlatTabControlButton CreateButton(FlatTabPage page)
        {
            var button = new FlatTabControlButton();
            button.Tag = page;
            button.Text = page.Name;
            button.Icon = page.Icon;
            StyleButton(button, page);
            // The button raises OnSelected only when a click changes it from unselected to
            // selected.
            button.OnSelected += Button_OnSelected;            
            return button;
        }

        private void StyleButton(FlatTabControlButton button, FlatTabPage page)
        {
            // Each color setter below re-runs the button's IsSelected setter, so the final
            // BackColor and ForeColor come from the state colors.
            button.BackColor = theme.BackColor;
            button.ForeColor = theme.ForeColor;

            // A page's own Theme overrides this control's palette for the four state colors of its
            // button.
            if (page.Theme != null)
            {
                button.UnselectedBackColor = page.Theme.BackColor;
                button.UnselectedForeColor = page.Theme.ForeColor;
                button.SelectedBackColor = page.Theme.SelectedBackColor;
                button.SelectedForeColor = page.Theme.SelectedForeColor;
            }
            else
            {
                button.UnselectedBackColor = theme.BackColor;
                button.UnselectedForeColor = theme.ForeColor;
                button.SelectedBackColor = theme.SelectedBackColor;
                button.SelectedForeColor = theme.SelectedForeColor;
            }        
        }

        [Localizable(false)]
        private void FlatTabControl_Load(object sender, EventArgs e)
        {
            // Only in the designer are two placeholder pages added, one with a short and one with
            // a long name, to preview the layout.
            if (DesignMode)
            {
                IList<FlatTabPage> pages = new List<FlatTabPage>();
                pages.Add(new FlatTabPage("0", "Tab 1", null, new Control()));
                pages.Add(new FlatTabPage("1", "Tab 2 (support long names)", null, new Control()));
                this.SetPages(pages);
            }
        }

        private void Button_OnSelected(object sender, EventArgs e)
        {
            try
            {
                FlatTabControlButton button = sender as FlatTabControlButton;
                // The button has already marked itself selected; going through the setter clears
                // the others, loads the content and raises OnTabSelected.
                this.SelectedPage = button.Tag as FlatTabPage;
            }
            catch (Exception exception)
            {
                // Exceptions are reported to the tracker instead of leaving the UI event handler.
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }
    }
}
