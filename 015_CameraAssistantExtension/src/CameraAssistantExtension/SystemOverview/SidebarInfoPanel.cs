/*
 * Builds a sidebar card showing a title and a bulleted list of modules, client sessions or
 * services taken from a concurrent dictionary. GetIfListFilledAndAddData picks the adder by
 * element type; each adder sets the title and, for each entry, adds a bullet and a label at the
 * running yOffset. CreateLabel wraps each text item by measuring it against panelInfo's width and
 * inserting line breaks between words. SetOffset then advances yOffset and grows the control's
 * Height by the resulting line count. Empty dictionaries add nothing and return false.
 */
using Telvonex.OptimizerCommon.SystemControl;
using CameraAssistantExtension.Properties;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CameraAssistantExtension.SystemOverview
{
    public class SidebarInfoPanel : UserControl
    {
        private Label labelPanelTitle;
        private Panel panelInfo;
        private Panel panelBorderTop;

        /// <summary>
        /// Vertical position in panelInfo where the next bullet and label go. Only SetOffset
        /// advances it and nothing resets it, so later calls append below earlier entries without
        /// clearing them.
        /// </summary>
        private int yOffset = 0;
        /// <summary>
        /// The first line of an entry takes initialLineHeight (20) and every further line takes
        /// lineSpacing (17).
        /// </summary>
        private const int lineSpacing = 17;
        private const int initialLineHeight = 20;

        private IContainer components = null;

        public SidebarInfoPanel()
        {
            InitializeComponent();
        }

        public void SetTitle(string title)
        {
            labelPanelTitle.Text = title;
            labelPanelTitle.SetCustomizedFont(Resources.OpenSans_Regular, FontStyle.Regular);
        }

        #region Gets and adds a list of selected data to the sidebar panel
        internal bool AddModulesAndGetIfSuccessful(ConcurrentDictionary<string, Module> moduleList)
        {
            // An empty dictionary leaves the title and panel untouched and returns false.
            if (moduleList.Count == 0)
            {
                return false;
            }

            SetTitle("Optimizer");

            // Adding all modules as labels to the panel
            foreach (KeyValuePair<string, Module> module in moduleList)
            {
                panelInfo.Controls.Add(CreateBullet(yOffset));
                // Name and version are passed as two text items, so each module takes at least two
                // lines.
                panelInfo.Controls.Add(CreateLabel(yOffset, module.Value.Name, module.Value.Version.ToString()));
            }

            return true;
        }

        internal bool AddSessionsAndGetIfSuccessful(ConcurrentDictionary<string, Session> sessions)
        {
            if (sessions.Count == 0)
            {
                return false;
            }

            SetTitle("Active clients: ");

            // Adding all sessions as labels to the panel
            foreach (KeyValuePair<string, Session> session in sessions)
            {
                panelInfo.Controls.Add(CreateBullet(yOffset));
                // User and type likewise give at least two lines per session.
                panelInfo.Controls.Add(CreateLabel(yOffset, session.Value.User, session.Value.Type));
            }

            return true;
        }

        internal bool AddServicesAndGetIfSuccessful(ConcurrentDictionary<string, Service> services)
        {
            if (services.Count == 0)
            {
                return false;
            }

            SetTitle("System type: ");

            // Adding all services as labels to the panel
            foreach (KeyValuePair<string, Service> service in services)
            {
                panelInfo.Controls.Add(CreateBullet(yOffset));
                // Each service yields a single text item, so it takes one line unless it wraps.
                panelInfo.Controls.Add(CreateLabel(yOffset, GetParsedServiceData(service.Value)));
            }

            return true;
        }

        internal bool GetIfListFilledAndAddData(object list, Type type)
        {
            // The list must be a string-keyed ConcurrentDictionary of the matching type; any other
            // type argument returns false without adding anything.
            if (type == typeof(Module))
            {
                return AddModulesAndGetIfSuccessful(list as ConcurrentDictionary<string, Module>);
            }
            else if (type == typeof(Session))
            {
                return AddSessionsAndGetIfSuccessful(list as ConcurrentDictionary<string, Session>);
            }
            else if (type == typeof(Service))
            {
                return AddServicesAndGetIfSuccessful(list as ConcurrentDictionary<string, Service>);
            }

            return false;
        }
        #endregion Gets and adds a list of selected data to the sidebar panel

        #region Creates graphical items
        private PictureBox CreateBullet(int heightOffset)
        {
            // Places the 5x5 bullet 5 pixels below the top of its label, at x 0, while the label
            // starts at x 10.
            int verticalBulletCenter = 5;

            return new PictureBox()
            {
                Name = "bullet",
                Location = new Point(0, verticalBulletCenter + heightOffset),
                Image = Telvonex.OptimizerCommon.UI.Util.ImageManipulator.Colorize(Resources.WhatsNew_Bullet8x8, Color.Black),
                SizeMode = PictureBoxSizeMode.StretchImage,
                Width = 5,
                Height = 5
            };
        }

        private Label CreateLabel(int heightOffset, params string[] textOnSeparateLines)
        {
            SetTextAndCalculateLines(textOnSeparateLines, out string textToSet, out int numberOfLines);

            Label label = new Label()
            {
                Text = textToSet,
                Location = new Point(10, heightOffset),
                AutoSize = true
            };

            label.SetCustomizedFont(Resources.OpenSans_Regular, FontStyle.Regular);
            SetOffset(numberOfLines);

            return label;
        }

        /// <summary>
        /// numberOfLines starts at one per text item and adds each item's extra wrapped lines;
        /// textToSet concatenates the wrapped items.
        /// </summary>
        private void SetTextAndCalculateLines(string[] textOnSeparateLines, out string textToSet, out int numberOfLines)
        {
            textToSet = string.Empty;
            numberOfLines = textOnSeparateLines.Length;

            foreach (string line in textOnSeparateLines)
            {
                int extraLinesNeeded = GetHowManyExtraLinesNeeded(line, panelInfo.Width);
                string[] splitetOnWords = line.Split(' ');

                numberOfLines += extraLinesNeeded;
                textToSet += GetTextWithAddedLines(line, extraLinesNeeded, splitetOnWords);
            }
        }

        private string GetTextWithAddedLines(string line, int extraLinesNeeded, string[] splittedLines)
        {
            string textWithExtraLines = string.Empty;

            // Adding lines to the label text to view the complete line
            if (extraLinesNeeded > 0)
            {
                // Index of the next word to place; it carries over from the wrapped lines to the
                // remainder loop below.
                int pointerCounter = 0;

                // Creates an extra line for every time the length of the given text fits within the width of the panel
                for (int i = 0; i < extraLinesNeeded; i++)
                {
                    string originalLine = string.Empty;

                    // The candidate is measured without a trailing space after the new word, while
                    // the stored text keeps a space after each word.
                    while (!ExceedsLine(originalLine + splittedLines[pointerCounter], panelInfo.Width))
                    {
                        originalLine = originalLine + splittedLines[pointerCounter] + ' ';
                        pointerCounter++;
                    }

                    textWithExtraLines = (textWithExtraLines + originalLine) + Environment.NewLine;
                }

                // Adds the remaining part of the string that did not fit into one line
                for (int i = pointerCounter; i < splittedLines.Length; i++)
                {
                    textWithExtraLines = textWithExtraLines + splittedLines[i] + ' ';
                }
            }
            else
            {
                // Adding the original line if no extra lines are needed
                textWithExtraLines = (textWithExtraLines + line) + Environment.NewLine;
            }

            return textWithExtraLines;
        }
        private bool ExceedsLine(string line, int width)
        {
            using (Graphics gr = this.CreateGraphics())
            {
                // Measures with the default font of a fresh Label, not with the customized font
                // set on the created labels.
                if (gr.MeasureString(line, new Label().Font).Width > width)
                {
                    return true;
                }

                return false;
            }
        }

        private int GetHowManyExtraLinesNeeded(string textToMeasure, float widthToCompareWith)
        {
            // A new Graphics is created for every measurement and disposed by the using block.
            using (Graphics gr = this.CreateGraphics())
            {
                SizeF stringSize = gr.MeasureString(textToMeasure, new Label().Font);

                // The ratio is truncated. For example, 650 px of text in a 300 px panel gives 2
                // extra lines, and any text no wider than the panel gives 0.
                return (int)(stringSize.Width / widthToCompareWith);
            }
        }
        #endregion Creates graphical items

        #region Parses the data received to specified patterns
        private string GetParsedServiceData(Service service)
        {
            string serverTypeCode = service.ServerType;

            // Two known server type codes map to display names with an online or offline suffix.
            switch (serverTypeCode)
            {
                case "XPCO":
                    return $"XProtect Corporate{GetOnlineStatus(service.IsOnline)}";
                case "XPCORS":
                    return $"XProtect Corporate Recording Server{GetOnlineStatus(service.IsOnline)}";
            }

            // Unknown codes are shown as the raw code, without any online status.
            return service.ServerType;
        }

        private string GetOnlineStatus(bool isOnline)
        {
            if (isOnline)
            {
                return " (Online)";
            }

            return " (Offline)";
        }
        #endregion Parses the data received to specified patterns

        #region Method for calculating the offsets when adding items to the panel
        private void SetOffset(int length = 0)
        {
            // Example: a two-line label leaves length 1 after the decrement, so yOffset and Height
            // both grow by 20 + 17 = 37; a one-line label grows them by 20.
            length--;

            yOffset += initialLineHeight + (lineSpacing * length);
            this.Height += initialLineHeight + (lineSpacing * length);
        }
        #endregion Method for calculating the offsets when adding items to the panel

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            labelPanelTitle = new Label();
            panelInfo = new Panel();
            panelBorderTop = new Panel();
            SuspendLayout();
            // 
            // labelPanelTitle
            // 
            labelPanelTitle.AutoSize = true;
            labelPanelTitle.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            labelPanelTitle.Location = new Point(27, 14);
            labelPanelTitle.Name = "labelPanelTitle";
            labelPanelTitle.Size = new Size(0, 20);
            labelPanelTitle.TabIndex = 2;
            // 
            // panelInfo
            // 
            panelInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            panelInfo.BackColor = Color.Transparent;
            panelInfo.Location = new Point(33, 42);
            panelInfo.Name = "panelInfo";
            panelInfo.Size = new Size(300, 14);
            panelInfo.TabIndex = 4;
            // 
            // panelBorderTop
            // 
            panelBorderTop.BackColor = SystemColors.ControlLight;
            panelBorderTop.Location = new Point(5, 0);
            panelBorderTop.Name = "panelBorderTop";
            panelBorderTop.Size = new Size(355, 1);
            panelBorderTop.TabIndex = 5;
            // 
            // SidebarInfoPanel
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            BackColor = Color.White;
            Controls.Add(panelBorderTop);
            Controls.Add(panelInfo);
            Controls.Add(labelPanelTitle);
            Name = "SidebarInfoPanel";
            Size = new Size(370, 59);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
