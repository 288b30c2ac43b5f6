using System.Text.RegularExpressions;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;

namespace Telvonex.OptimizerCommon.UI.Controls
{
    [System.ComponentModel.Localizable(false)]
    internal class SmartLinkLabel : LinkLabel
    {
        private readonly Regex linkPatternRegex = new Regex(@"\[[^\]]*\]", RegexOptions.Multiline);
        private readonly Regex linkMarkupSymbolsRegex = new Regex(@"[\[\]]");
        private string markupText;

        public SmartLinkLabel()
        {
            LinkColor = DraraDex.Blue4;
            ActiveLinkColor = DraraDex.Blue5;

            // Means that colored links break in some cases when using compatible text rendering.
            UseCompatibleTextRendering = false;
        }

        /// <summary>
        /// Markup text using [] symbols to denote clickable links.
        /// Text: "A [link1] and a another [link2]" will render a linklabel reading "A link1 and another link2" where sections denoted with "[]" will be replaced with clickable links.
        /// The text inside the "[]" makes up the name of the link.
        /// </summary>
        [System.ComponentModel.Editor("System.ComponentModel.Design.MultilineStringEditor", "System.Drawing.Design.UITypeEditor")]
        public string MarkupText
        {
            get
            {
                return this.markupText;
            }

            set
            {
                // Rebuilding only on a change avoids clearing the links again for the same text.
                if (value != this.markupText)
                {
                    this.markupText = value;
                    this.UpdateLinkLabel();
                }
            }
        }

        public int ClickedLinkIndex { get; private set; }

        public string ClickedLinkName { get; private set; }

        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            // The cast is valid only for links created in UpdateLinkLabel, whose LinkData holds an
            // int.
            this.ClickedLinkIndex = (int)e.Link.LinkData;
            this.ClickedLinkName = e.Link.Name;
            base.OnLinkClicked(e);
        }

        private void UpdateLinkLabel()
        {
            this.Links.Clear();
            var allLinks = this.linkPatternRegex.Matches(this.markupText ?? string.Empty);

            var index = 0;
            foreach (Match link in allLinks)
            {
                // Each earlier link removed two bracket characters from the displayed text, so the
                // start shifts left by 2 per link. For example, in "a [x] [y]" the second match at
                // 6 becomes 4.
                var position = link.Index - 2 * index;
                // The length drops the two brackets. A link written as "[]" gets length 0.
                var length = link.Value.Length - 2;

                // LinkData stores the link's ordinal, which OnLinkClicked reads back as
                // ClickedLinkIndex.
                LinkLabel.Link l = new LinkLabel.Link(position, length, index);
                l.Name = this.linkMarkupSymbolsRegex.Replace(link.Value, string.Empty);

                this.Links.Add(l);
                ++index;
            }

            // Every bracket is stripped, including unmatched ones, so stray brackets outside a
            // pair would shift the link positions computed above.
            this.Text = this.linkMarkupSymbolsRegex.Replace(this.markupText ?? string.Empty, string.Empty);
        }
    }
}
