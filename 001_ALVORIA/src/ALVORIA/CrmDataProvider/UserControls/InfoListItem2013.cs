/*
 * A WinForms list row that can show an image, an enable checkbox, a header, a details text, a
 * link, an option checkbox and an action button. The constructor builds the layout. It then turns
 * the checkbox and button events into the item's own public events. It also forwards mouse and
 * click events from the passive child controls, so the whole row behaves as one clickable control.
 * Property setters write straight into the child controls. The Details setter rewrites every line
 * break as CRLF. Setting IsChecked updates the checkbox without raising OnCheckedChanged.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// Besides the three custom events below, the standard Click, DoubleClick, MouseDown and
    /// MouseUp events fire when any passive part of the row is used.
    /// </summary>
    public class InfoListItem2013 : UserControl, IInfoListItem
    {
        #region Events
        public event EventHandler OnCheckedChanged;
        public event EventHandler OnButtonClick;
        public event EventHandler OnOptionCheckedChanged;
        #endregion
        #region Variables
        private string linkTarget;
        /// <summary>
        /// Remembers the last LinkVisible value. CalculateLink can still change the label's real
        /// visibility afterwards.
        /// </summary>
        private bool showLink = true;
        private bool invertColor;
        private bool showCheckbox = true;
        private object tag;
        /// <summary>
        /// The InvertColor setter reads these four public colors. Changing one only takes effect
        /// the next time InvertColor is assigned.
        /// </summary>
        public Color DefaultHeaderColor = Color.Black;
        public Color InvertedHeaderColor = Color.White;
        public Color DefaultDetailsColor = Color.FromArgb(50, 50, 50);
        public Color InvertedDetailsColor = Color.FromArgb(205, 205, 205);
        /// <summary>
        /// Set to true only while the IsChecked setter changes chkEnable. This stops the
        /// CheckedChanged it triggers from being reported as OnCheckedChanged.
        /// </summary>
        bool skipChangedEvent = false;
        private System.ComponentModel.IContainer components;
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="InfoListItem"/> class.
        /// </summary>
        public InfoListItem2013()
      : base()
        {
            // This must run first, because every child control field stays null until
            // InitializeComponent creates it.
            InitializeComponent();
            this.chkEnable.CheckedChanged += new System.EventHandler(this.OnChkEnable_CheckedChanged);
            this.chkOption.CheckedChanged += new System.EventHandler(this.chkOption_CheckedChanged);
            this.btnAction.Click += new System.EventHandler(this.btnAction_Click);
            // This runs after the layout is built, so every child that exists now gets wired.
            // Controls added later are not forwarded.
            WireControls(this.Controls);
        }
        #region Private methods

        /// <summary>
        /// Click all controls
        /// </summary>
        /// <param name="Controls"></param>
        private void WireControls(Control.ControlCollection Controls)
        {
            Control control = null;
            if (Controls != null)
            {
                foreach (Control ctrl in Controls)
                {
                    control = ctrl;
                    // Buttons, checkboxes and link labels are skipped. Their clicks are reported
                    // through their own events, not as a click on the row.
                    if (!(control is Button || control is CheckBox || control is LinkLabel))
                    {
                        control.MouseDown += new System.Windows.Forms.MouseEventHandler(this.InfoListItem2013_MouseDown);
                        control.MouseUp += new System.Windows.Forms.MouseEventHandler(this.InfoListItem2013_MouseUp);
                        control.Click += new System.EventHandler(this.InfoListItem2013_Click);
                        control.DoubleClick += new System.EventHandler(this.InfoListItem2013_DoubleClick);
                    }
                    // Recursion also enters skipped controls, so a panel nested at any depth still
                    // forwards its events.
                    WireControls(control.Controls);
                }
            }
        }
        void InfoListItem2013_DoubleClick(object sender, EventArgs e)
        {
            // This re-raises the event as the item's own, whichever child was clicked.
            this.OnDoubleClick(e);
        }
        void InfoListItem2013_Click(object sender, EventArgs e)
        {
            this.OnClick(e);
        }

        void InfoListItem2013_MouseUp(object sender, MouseEventArgs e)
        {
            this.OnMouseUp(e);
        }

        void InfoListItem2013_MouseDown(object sender, MouseEventArgs e)
        {
            // The coordinates in e are relative to the child that received the press, not to the
            // item.
            this.OnMouseDown(e);
        }

        /// <summary>
        /// Handles the CheckedChanged event of the chkEnable control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnChkEnable_CheckedChanged(object sender, EventArgs e)
        {
            // When the control is opened in a designer, nothing is raised, so handlers in the host
            // do not run there.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;

            // This is true only while the IsChecked setter is assigning a value.
            if (skipChangedEvent)
                return;
            if (this.OnCheckedChanged != null)
                this.OnCheckedChanged(this, e);
        }

        /// <summary>
        /// Handles the Click event of the btnAction control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void btnAction_Click(object sender, EventArgs e)
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;

            if (this.OnButtonClick != null)
                this.OnButtonClick(this, e);
        }

        /// <summary>
        /// Handles the CheckedChanged event of the chkOption control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void chkOption_CheckedChanged(object sender, EventArgs e)
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;

            if (this.OnOptionCheckedChanged != null)
                this.OnOptionCheckedChanged(this, e);
        }

        #endregion
        #region Properties


        /// <summary>
        /// Tag2 is a separate store. It has no link to Control.Tag, which is what the
        /// IInfoListItem.Tag member reads and writes.
        /// </summary>
        public object Tag2 { get { return this.tag; } set { this.tag = value; } }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="InfoListItem"/> is checked.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if checked; otherwise, <c>false</c>.
        /// </value>
        public bool IsChecked { get { return this.chkEnable.Checked; } set { if (this.chkEnable.Checked != value) { skipChangedEvent = true; this.chkEnable.Checked = value; skipChangedEvent = false; } } }
        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>The image.</value>
        public Image Image { get { return this.pnlImage.BackgroundImage; } set { this.pnlImage.BackgroundImage = value; this.pnlImage.Visible = this.pnlImage.BackgroundImage != null; } }
        /// <summary>
        /// Gets or sets a value indicating whether [show link].
        /// </summary>
        /// <value><c>true</c> if [show link]; otherwise, <c>false</c>.</value>
        public bool LinkVisible { get { return this.showLink;; } set { this.showLink = value; if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return; this.lnkDetails.Visible = value; } }

        /// <summary>
        /// Only the getter is overridden. Assignments still go to the base setter.
        /// </summary>
        public override Color ForeColor { get { return base.ForeColor; } }
        /// <summary>
        /// Gets or sets a value indicating whether [color invert].
        /// </summary>
        /// <value><c>true</c> if [color invert]; otherwise, <c>false</c>.</value>
        public bool InvertColor { get { return this.invertColor; } set { this.invertColor = value; if (this.invertColor) { this.lblHeader.ForeColor = DefaultHeaderColor; this.lnkDetails.ForeColor = DefaultDetailsColor; this.lblDetails.ForeColor = DefaultDetailsColor; } else { this.lblHeader.ForeColor = InvertedHeaderColor; this.lnkDetails.ForeColor = InvertedDetailsColor; this.lblDetails.ForeColor = InvertedDetailsColor; } } }
        /// <summary>
        /// Gets or sets a value indicating whether [show checkbox].
        /// </summary>
        /// <value><c>true</c> if [show checkbox]; otherwise, <c>false</c>.</value>
        public bool ShowCheckbox { get { return this.showCheckbox; } set { this.showCheckbox = value; if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return; this.pnlCheck.Visible = value; } }
        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        /// <value>The header.</value>
        public string Header { get { return this.lblHeader.Text; } set { this.lblHeader.Text = value; } }
        /// <summary>
        /// Gets or sets the details.
        /// </summary>
        /// <value>The details.</value>
        public string Details { get { return this.lblDetails.Text; } set { string temp = value; if (temp != null) { temp = temp.Replace("\r\n", "\n"); temp = temp.Replace("\n", "\r\n"); } this.lblDetails.Text = temp; } }
        /// <summary>
        /// Gets or sets the name of the link.
        /// </summary>
        /// <value>The name of the link.</value>
        public string LinkName { get { return this.lnkDetails.Text; } set { this.lnkDetails.Text = value; CalculateLink(); } }
        /// <summary>
        /// Gets or sets the link target.
        /// </summary>
        /// <value>The link target.</value>
        public string LinkTarget { get { return this.linkTarget; } set { this.linkTarget = value; CalculateLink(); } }
        /// <summary>
        /// Calculates the link.
        /// </summary>
        private void CalculateLink()
        {
            // The link is shown only when LinkTarget is non-empty. This sets lnkDetails.Visible
            // directly, so whichever runs last wins: a LinkVisible assignment, a LinkName
            // assignment or a LinkTarget assignment.
            bool result = true;
            if (string.IsNullOrEmpty(this.LinkTarget))
            {
                result = false;
            }
            else
            {
                // The label starts with the text "Open", so this fallback applies only after
                // LinkName was set to null or empty. For example, LinkName "" with LinkTarget
                // "report.pdf" shows the text "report.pdf".
                if (string.IsNullOrEmpty(this.lnkDetails.Text))
                    this.lnkDetails.Text = this.LinkTarget;
                result = true;
            }
            this.lnkDetails.Visible = result;
        }

        void lnkDetails_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The target goes to the shell through Process.Start, so it can be a URL or a file
            // path that the shell knows how to open.
            Process.Start(this.LinkTarget);
        }
        /// <summary>
        /// Gets or sets a value indicating whether [option checked].
        /// </summary>
        /// <value><c>true</c> if [option checked]; otherwise, <c>false</c>.</value>
        public bool OptionChecked { get { return this.chkOption.Checked; } set { this.chkOption.Checked = value; } }
        /// <summary>
        /// Gets or sets a value indicating whether [show option].
        /// </summary>
        /// <value><c>true</c> if [show option]; otherwise, <c>false</c>.</value>
        public bool ShowOption { get { return this.pnlOption.Visible; } set { this.pnlOption.Visible = value; } }
        /// <summary>
        /// Gets or sets the option text.
        /// </summary>
        /// <value>The option text.</value>
        public string OptionText { get { return this.chkOption.Text; } set { this.chkOption.Text = value; } }
        /// <summary>
        /// Gets or sets a value indicating whether [show button].
        /// </summary>
        /// <value><c>true</c> if [show button]; otherwise, <c>false</c>.</value>
        public bool ShowButton { get { return this.btnAction.Visible; } set { this.btnAction.Visible = value; } }
        /// <summary>
        /// Gets or sets the button text.
        /// </summary>
        /// <value>The button text.</value>
        public string ButtonText { get { return this.btnAction.Text; } set { this.btnAction.Text = value; } }

        #endregion




        /// <summary>
        /// Base Dispose also disposes the child controls held in Controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is released only on an explicit Dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Layout

        /// <summary>
        /// Builds the child controls of the row. Docking is applied in reverse order of adding, so
        /// pnlImage, which is added last, takes the far left at 0 and is 34 wide. pnlCheck comes
        /// next at 34 and is 45 wide. pnlMain fills the rest, starting at 79: 504 − 79 gives its
        /// 425 width. Inside pnlMain, lblHeader docks to the top, lnkDetails and pnlOption dock to
        /// the bottom, and lblDetails fills what is left.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlCheck = new System.Windows.Forms.Panel();
            this.chkEnable = new System.Windows.Forms.CheckBox();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.btnAction = new System.Windows.Forms.Button();
            this.lblDetails = new System.Windows.Forms.Label();
            this.pnlOption = new System.Windows.Forms.Panel();
            this.chkOption = new System.Windows.Forms.CheckBox();
            this.lnkDetails = new System.Windows.Forms.LinkLabel();
            this.lblHeader = new System.Windows.Forms.Label();
            this.pnlImage = new System.Windows.Forms.Panel();
            this.pnlCheck.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlOption.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlCheck
            // 
            this.pnlCheck.Controls.Add(this.chkEnable);
            this.pnlCheck.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlCheck.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.pnlCheck.Location = new System.Drawing.Point(34, 0);
            this.pnlCheck.Name = "pnlCheck";
            this.pnlCheck.Padding = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.pnlCheck.Size = new System.Drawing.Size(45, 83);
            this.pnlCheck.TabIndex = 0;
            // 
            // chkEnable
            // 
            this.chkEnable.AutoSize = true;
            this.chkEnable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkEnable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkEnable.Location = new System.Drawing.Point(15, 0);
            this.chkEnable.Name = "chkEnable";
            this.chkEnable.Size = new System.Drawing.Size(30, 83);
            this.chkEnable.TabIndex = 0;
            this.chkEnable.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkEnable.UseVisualStyleBackColor = true;
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.btnAction);
            this.pnlMain.Controls.Add(this.lblDetails);
            this.pnlMain.Controls.Add(this.pnlOption);
            this.pnlMain.Controls.Add(this.lnkDetails);
            this.pnlMain.Controls.Add(this.lblHeader);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.pnlMain.Location = new System.Drawing.Point(79, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Padding = new System.Windows.Forms.Padding(3);
            this.pnlMain.Size = new System.Drawing.Size(425, 83);
            this.pnlMain.TabIndex = 1;
            // 
            // btnAction
            // 
            this.btnAction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAction.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.btnAction.Location = new System.Drawing.Point(344, 6);
            this.btnAction.Name = "btnAction";
            this.btnAction.Size = new System.Drawing.Size(75, 26);
            this.btnAction.TabIndex = 4;
            this.btnAction.Text = "Open";
            this.btnAction.UseVisualStyleBackColor = true;
            this.btnAction.Visible = false;
            // 
            // lblDetails
            // 
            this.lblDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.lblDetails.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.lblDetails.Location = new System.Drawing.Point(3, 28);
            this.lblDetails.Name = "lblDetails";
            this.lblDetails.Size = new System.Drawing.Size(419, 17);
            this.lblDetails.TabIndex = 7;
            this.lblDetails.Text = "Open";
            // 
            // pnlOption
            // 
            this.pnlOption.Controls.Add(this.chkOption);
            this.pnlOption.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlOption.Location = new System.Drawing.Point(3, 45);
            this.pnlOption.Name = "pnlOption";
            this.pnlOption.Size = new System.Drawing.Size(419, 22);
            this.pnlOption.TabIndex = 6;
            this.pnlOption.Visible = false;
            // 
            // chkOption
            // 
            this.chkOption.AutoSize = true;
            this.chkOption.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkOption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.chkOption.Location = new System.Drawing.Point(0, 0);
            this.chkOption.Name = "chkOption";
            this.chkOption.Size = new System.Drawing.Size(419, 22);
            this.chkOption.TabIndex = 0;
            this.chkOption.Text = "Open";
            this.chkOption.UseVisualStyleBackColor = true;
            // 
            // lnkDetails
            // 
            this.lnkDetails.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lnkDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lnkDetails.Location = new System.Drawing.Point(3, 67);
            this.lnkDetails.Name = "lnkDetails";
            this.lnkDetails.Size = new System.Drawing.Size(419, 13);
            this.lnkDetails.TabIndex = 2;
            this.lnkDetails.TabStop = true;
            this.lnkDetails.Text = "Open";
            this.lnkDetails.Visible = false;
            this.lnkDetails.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkDetails_LinkClicked);
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.lblHeader.ForeColor = System.Drawing.Color.Black;
            this.lblHeader.Location = new System.Drawing.Point(3, 3);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(63, 25);
            this.lblHeader.TabIndex = 0;
            this.lblHeader.Text = "Open";
            // 
            // pnlImage
            // 
            this.pnlImage.BackColor = System.Drawing.Color.White;
            this.pnlImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pnlImage.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlImage.Location = new System.Drawing.Point(0, 0);
            this.pnlImage.Name = "pnlImage";
            this.pnlImage.Size = new System.Drawing.Size(34, 83);
            this.pnlImage.TabIndex = 1;
            this.pnlImage.Visible = false;
            // 
            // InfoListItem2013
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlCheck);
            this.Controls.Add(this.pnlImage);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "InfoListItem2013";
            this.Size = new System.Drawing.Size(504, 83);
            this.pnlCheck.ResumeLayout(false);
            this.pnlCheck.PerformLayout();
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlOption.ResumeLayout(false);
            this.pnlOption.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// These are created in InitializeComponent and are null before it runs.
        /// </summary>
        private System.Windows.Forms.Panel pnlCheck;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.CheckBox chkEnable;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.Label lblDetails;
        private System.Windows.Forms.LinkLabel lnkDetails;
        private System.Windows.Forms.Button btnAction;
        private System.Windows.Forms.Panel pnlImage;
        private System.Windows.Forms.Panel pnlOption;
        private System.Windows.Forms.CheckBox chkOption;

        #endregion

        #region IInfoListItem Members

        /// <summary>
        /// This explicit interface member maps to the inherited Control.Tag, not to Tag2. Callers
        /// using IInfoListItem and callers using Tag2 therefore see different values.
        /// </summary>
        object IInfoListItem.Tag
        {
            get
            {
                return this.Tag;
            }
            set
            {
                this.Tag = value;
            }
        }

        #endregion
    }
}
