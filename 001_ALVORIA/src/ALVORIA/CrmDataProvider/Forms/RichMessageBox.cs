/*
 * Shows a modal message dialog built from stacked content controls: plain text, clickable links
 * and images, with a configurable button set and icon. Each Add method measures its item, grows
 * the window through ResizeWindow, and docks the new control under the earlier ones in pnlContent.
 * The static ShowDialog overloads first check a per-user registry value. If the value says the
 * message was suppressed, they return without showing anything; otherwise they build, show and
 * dispose of nothing before writing the checkbox state back. Handlers attached to OnRenderControl
 * run on each new control before it is measured.
 */
#region

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

#endregion

namespace ALVORIA.CrmDataProvider.Forms
{
    public class RichMessageBox : Form
    {
        /// <summary>
        /// Receives each content control just after it is created and before its size is measured,
        /// so a handler can change its font or colours and have the layout reflect that.
        /// </summary>
        public delegate void BeforeRender(Control ctrl);

        private MessageBoxIcon _Icon = MessageBoxIcon.Information;

        /// <summary>
        /// Backing delegate for OnRenderControl; it stays null until a handler is added, which is
        /// why the Add methods test it before invoking.
        /// </summary>
        private RichMessageBox.BeforeRender BeforeRenderControl;
        private MessageBoxButtons _Buttons;
        /// <summary>
        /// Keeps every content control in the order it was added, so Content can serialise them and
        /// the Content setter can remove them from pnlContent.
        /// </summary>
        private System.Collections.Generic.List<Control> _Content = new System.Collections.Generic.List<Control>();
        private Size _MinimumSize;
        private Size _MaximumSize;
        /// <summary>
        /// Created once in the constructor and reused by AddText and AddLinkLabel for
        /// MeasureString.
        /// </summary>
        private System.Drawing.Graphics _Graphic;

        private IContainer components;
        private Panel pnlButtons;
        private Panel pnlIcon;
        private ImageList imageList;
        private PictureBox pbIcon;
        private Panel pnlContent;
        private Button btnOk;
        private Button btnCancel;
        private Button btnYes;
        private Button btnNo;
        private Button btnAbort;
        private Button btnRetry;
        private Button btnIgnore;
        private CheckBox cbDontShow;

        public RichMessageBox()
        {
            InitializeComponent();
            // The Icon property below hides Form.Icon, so the window's own icon has to be set
            // through base.
            base.Icon = System.Drawing.Icon.FromHandle(new Bitmap(imageList.Images["Application_16x.png"]).GetHicon());
            _Graphic = CreateGraphics();
            // These assign this class's MinimumSize and MaximumSize fields, not the Form limits.
            // ResizeWindow enforces the 600 by 420 ceiling.
            MinimumSize = new Size(300, 180);
            MaximumSize = new Size(600, 420);
            DialogResult = DialogResult.None;
            // The "do not show" checkbox starts hidden; callers turn it on through
            // EnableShowControl.
            EnableShowControl = false;
        }

        public event BeforeRender OnRenderControl
        {
            // Lock-free add. It combines against a snapshot and publishes with CompareExchange. If
            // another thread replaced the delegate in between, the exchange returns a different
            // value and the loop retries with it.
            add
            {
                RichMessageBox.BeforeRender beforeRender = BeforeRenderControl;
                RichMessageBox.BeforeRender beforeRender2;
                do
                {
                    beforeRender2 = beforeRender;
                    RichMessageBox.BeforeRender value2 =
                        (RichMessageBox.BeforeRender) Delegate.Combine(beforeRender2, value);
                    beforeRender =
                        System.Threading.Interlocked.CompareExchange(ref BeforeRenderControl, value2, beforeRender2);
                } while (beforeRender != beforeRender2);
            }
            // Mirror of add: removes the handler using the same compare-and-retry loop, so
            // concurrent removals are not lost.
            remove
            {
                RichMessageBox.BeforeRender beforeRender = BeforeRenderControl;
                RichMessageBox.BeforeRender beforeRender2;
                do
                {
                    beforeRender2 = beforeRender;
                    RichMessageBox.BeforeRender value2 =
                        (RichMessageBox.BeforeRender) Delegate.Remove(beforeRender2, value);
                    beforeRender =
                        System.Threading.Interlocked.CompareExchange(ref BeforeRenderControl, value2, beforeRender2);
                } while (beforeRender != beforeRender2);
            }
        }

        public MessageBoxButtons Buttons
        {
            get { return _Buttons; }
            // Hides all seven buttons first so that switching from one set to another never leaves
            // stale buttons showing. A value outside the listed cases leaves every button hidden.
            set
            {
                _Buttons = value;
                btnCancel.Visible = false;
                btnOk.Visible = false;
                btnRetry.Visible = false;
                btnNo.Visible = false;
                btnYes.Visible = false;
                btnAbort.Visible = false;
                btnIgnore.Visible = false;
                switch (value)
                {
                    case MessageBoxButtons.AbortRetryIgnore:
                        btnAbort.Visible = true;
                        btnRetry.Visible = true;
                        btnIgnore.Visible = true;
                        break;
                    case MessageBoxButtons.OK:
                        btnOk.Visible = true;
                        break;
                    case MessageBoxButtons.OKCancel:
                        btnOk.Visible = true;
                        btnCancel.Visible = true;
                        break;
                    case MessageBoxButtons.RetryCancel:
                        btnRetry.Visible = true;
                        btnCancel.Visible = true;
                        break;
                    case MessageBoxButtons.YesNo:
                        btnYes.Visible = true;
                        btnNo.Visible = true;
                        break;
                    case MessageBoxButtons.YesNoCancel:
                        btnYes.Visible = true;
                        btnNo.Visible = true;
                        btnCancel.Visible = true;
                        break;
                }
            }
        }

        public MessageBoxIcon Icon
        {
            get { return _Icon; }
            // Hand, Error and Stop share one enum value, as do Asterisk and Information, and
            // Exclamation and Warning, so each case covers its aliases. Hand falls out of the
            // switch to the error image, and an unlisted value returns and keeps the current
            // image.
            set
            {
                _Icon = value;
                MessageBoxIcon icon = _Icon;
                switch (icon)
                {
                    case MessageBoxIcon.None:
                        pbIcon.Image = null;
                        return;
                    case MessageBoxIcon.Hand:
                        break;
                    default:
                        switch (icon)
                        {
                            case MessageBoxIcon.Asterisk:
                                pbIcon.Image = imageList.Images["Information_16x.png"];
                                return;
                            case MessageBoxIcon.Exclamation:
                                pbIcon.Image = imageList.Images["Warning_16x.png"];
                                return;
                            case MessageBoxIcon.Question:
                                pbIcon.Image = imageList.Images["StatusHelp_16x.png"];
                                return;
                            default:
                                return;
                        }
                }
                pbIcon.Image = imageList.Images["error_16.png"];
            }
        }

        public Size MinimumSize
        {
            get { return _MinimumSize; }
            set { _MinimumSize = value; }
        }

        public Size MaximumSize
        {
            get { return _MaximumSize; }
            set { _MaximumSize = value; }
        }

        public bool EnableShowControl
        {
            get { return cbDontShow.Visible; }
            set { cbDontShow.Visible = value; }
        }

        /// <summary>
        /// Thin wrapper over Form.Text, which is the window caption.
        /// </summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Content
        {
            // Builds one line per content control in _Content order. A label contributes its text,
            // and a picture box contributes a width and height marker taken from its current size.
            get
            {
                Control control = null;
                string text = string.Empty;

                foreach (Control current in _Content)
                {
                    control = current;
                    if (control is Label)
                        text += ((Label) control).Text;
                    else if (control is LinkLabel)
                    {
                        string tag = string.Empty;
                        if (((LinkLabel) control).Tag != null)
                            tag = ((LinkLabel) control).Tag.ToString();

                        text = text + ((LinkLabel) control).Text + "<a>" + tag + "</a>";
                    }
                    else if (control is PictureBox)
                        text = text + "<img width=" + ((PictureBox) control).Width + " height=" +
                               ((PictureBox) control).Height;

                    text += Environment.NewLine;
                }

                return text;
            }
            // Detaches the existing content controls from the panel. A non-empty string is then
            // added as a single label, while null or empty leaves the panel with no content.
            set
            {
                if (_Content != null && pnlContent != null)
                {
                    foreach (Control c in _Content)
                    {
                        pnlContent.Controls.Remove(c);
                    }

                    if (!string.IsNullOrEmpty(value))
                        AddText(value);
                }
            }
        }

        /// <summary>
        /// Word-wraps the text to pnlContent's current width for measuring. It grows the window,
        /// then fixes the label height and docks it to the top. SetChildIndex 0 makes the label the
        /// last one docked, so it lands below the labels added before it.
        /// </summary>
        public Control AddText(string text)
        {
            Label label = new Label();
            label.Font = Font;
            label.ForeColor = ForeColor;
            label.BackColor = Color.Transparent;
            label.Text = text;
            if (BeforeRenderControl != null)
                BeforeRenderControl(label);
            int textWidth = (int) _Graphic.MeasureString(text, label.Font, pnlContent.Width).Width;
            int textHeight = (int) _Graphic.MeasureString(text, label.Font, pnlContent.Width).Height;
            // The window grows before the height is finalised, so the pnlContent.Width used in the
            // scaling below is read after the resize.
            ResizeWindow(new Size(textWidth, textHeight));
            // For text wider than the maximum window width, the height is scaled by how many panel
            // widths the text spans. For example, a width of 660 in a 440-wide panel at height 13
            // gives 660 / 440 × 13 = 19.5, truncated to 19.
            if (textWidth > _MaximumSize.Width)
                textHeight = (int) ((double) textWidth / pnlContent.Width * textHeight);
            label.AutoSize = false;
            label.Height = textHeight;
            label.Dock = DockStyle.Top;
            _Content.Add(label);
            pnlContent.Controls.Add(label);
            pnlContent.Controls.SetChildIndex(label, 0);
            return label;
        }

        /// <summary>
        /// Uses the same measure, resize and dock steps as AddText. The target is kept in Tag,
        /// which is where linkContent_LinkClicked reads it, and the text is assigned only after
        /// measuring.
        /// </summary>
        public Control AddLinkLabel(string text, string link)
        {
            LinkLabel linkLabel = new LinkLabel();
            linkLabel.Font = Font;
            linkLabel.ForeColor = ForeColor;
            linkLabel.BackColor = Color.Transparent;
            if (BeforeRenderControl != null)
                BeforeRenderControl(linkLabel);
            int textWidth = (int) _Graphic.MeasureString(text, linkLabel.Font, pnlContent.Width).Width;
            int textHeight = (int) _Graphic.MeasureString(text, linkLabel.Font, pnlContent.Width).Height;
            ResizeWindow(new Size(textWidth, textHeight));
            if (textWidth > _MaximumSize.Width)
                textHeight = (int) ((double) textWidth / pnlContent.Width * textHeight);
            linkLabel.AutoSize = false;
            linkLabel.Height = textHeight;
            linkLabel.Dock = DockStyle.Top;
            linkLabel.Tag = link;
            linkLabel.Text = text;
            linkLabel.LinkClicked += linkContent_LinkClicked;
            _Content.Add(linkLabel);
            pnlContent.Controls.Add(linkLabel);
            pnlContent.Controls.SetChildIndex(linkLabel, 0);
            return linkLabel;
        }

        /// <summary>
        /// Sizes from the image's own pixel dimensions rather than measuring text. The picture box
        /// height equals the image height and is never rescaled.
        /// </summary>
        public Control AddImage(Image img)
        {
            PictureBox pictureBox = new PictureBox();
            pictureBox.Font = Font;
            pictureBox.ForeColor = ForeColor;
            pictureBox.BackColor = Color.Transparent;
            if (BeforeRenderControl != null)
                BeforeRenderControl(pictureBox);
            int width = img.Width;
            int height = img.Height;
            ResizeWindow(new Size(width, height));
            pictureBox.AutoSize = false;
            pictureBox.Height = height;
            pictureBox.Dock = DockStyle.Top;
            pictureBox.Image = img;

            _Content.Add(pictureBox);
            pnlContent.Controls.Add(pictureBox);
            pnlContent.Controls.SetChildIndex(pictureBox, 0);
            return pictureBox;
        }

        /// <summary>
        /// Hands the link's Tag string to Process.Start, so the shell decides how to open it. An
        /// empty or missing Tag does nothing.
        /// </summary>
        private void linkContent_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                string text = string.Empty;
                if (((LinkLabel) sender).Tag != null)
                    text = ((LinkLabel) sender).Tag.ToString();

                if (!string.IsNullOrEmpty(text))
                    Process.Start(text);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Width grows only when the item is wider than pnlContent. The window widens by the
        /// difference unless that would exceed MaximumSize.Width − 80, in which case it jumps to
        /// the maximum. For example, a form 300 wide, a panel 220 wide and an item 400 wide gives
        /// extraWidth 180 and newWidth 480. Since 480 ≤ 520, the form becomes 480.
        /// </summary>
        private void ResizeWindow(Size size)
        {
            int extraWidth = size.Width - pnlContent.Width;
            if (extraWidth > 0)
            {
                int newWidth = Width + extraWidth;
                if (newWidth <= MaximumSize.Width - 80)
                    Width += extraWidth;
                else
                {
                    Width = MaximumSize.Width;
                }
            }
            // Height always grows by the item's height. The limit check adds the item to the
            // panel's height, not the form's, against MaximumSize.Height − 73 = 347. Past that,
            // the height is set to 420.
            int newHeight = pnlContent.Height + size.Height;
            if (newHeight <= MaximumSize.Height - 73)
                Height += size.Height;
            else
            {
                Height = MaximumSize.Height;
            }
        }

        /// <summary>
        /// Returns false only when HKCU\root holds value name whose text is "true" in any letter
        /// case. An empty root or name, a missing key or a missing value all mean the message is
        /// shown.
        /// </summary>
        private static bool CanShowMessageBox(string root, string name)
        {
            if (!string.IsNullOrEmpty(root) && !string.IsNullOrEmpty(name))
            {
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(root);
                if (registryKey != null)
                {
                    if (registryKey.GetValue(name, "false").ToString().ToLower() == "true")
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Opens the key writable and creates it if absent. The value is the bool's ToString,
        /// "True" or "False", which CanShowMessageBox lower-cases before comparing.
        /// </summary>
        private static void SaveCanShowMessageBox(string root, string name, string value)
        {
            if (!string.IsNullOrEmpty(root) && !string.IsNullOrEmpty(name))
            {
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(root, true);
                if (registryKey == null)
                    registryKey = Registry.CurrentUser.CreateSubKey(root);

                if (registryKey != null)
                    registryKey.SetValue(name, value);
            }
        }

        public bool DoNotShowAgain
        {
            get { return cbDontShow.Checked; }
        }

        /// <summary>
        /// When the message is suppressed, this returns OK whatever buttons were requested, and no
        /// window is created.
        /// </summary>
        public static DialogResult ShowDialog(string text = null, string caption = null, string registryRoot = null,
                                              string registryValue = null, bool inEnableShowControl = false,
                                              MessageBoxButtons buttons = MessageBoxButtons.OK,
                                              MessageBoxIcon icon = MessageBoxIcon.Asterisk)
        {

            if (!CanShowMessageBox(registryRoot, registryValue))
                return DialogResult.OK;

            RichMessageBox richMessageBox = new RichMessageBox();
            // Content is assigned before the other properties, so the window has already been
            // resized for the text when the buttons and icon are set.
            richMessageBox.Content = text;
            richMessageBox.Title = caption;
            richMessageBox.Buttons = buttons;
            richMessageBox.Icon = icon;
            richMessageBox.EnableShowControl = inEnableShowControl;
            DialogResult result = ((Form) richMessageBox).ShowDialog();
            // Runs after the modal loop ends and writes the checkbox state even when the checkbox
            // was hidden, in which case "False" is written. Nothing is written when root or name
            // is empty.
            SaveCanShowMessageBox(registryRoot, registryValue, richMessageBox.DoNotShowAgain.ToString());
            return result;
        }

        /// <summary>
        /// Each item in content becomes one stacked control, in list order. An Image becomes a
        /// picture, a string array becomes a link with element 0 as the text and element 1 as the
        /// target, and anything else becomes its ToString text.
        /// </summary>
        public static DialogResult ShowDialog(System.Collections.Generic.List<object> content, string caption = null,
                                              string registryRoot = null, string registryValue = null,
                                              bool inEnableShowControl = false,
                                              MessageBoxButtons buttons = MessageBoxButtons.OK,
                                              MessageBoxIcon icon = MessageBoxIcon.Asterisk)
        {
            if (!CanShowMessageBox(registryRoot, registryValue))
                return DialogResult.OK;

            RichMessageBox richMessageBox = new RichMessageBox();
            foreach (object current in content)
            {
                if (current is Image)
                    richMessageBox.AddImage((Image)current);
                else if (current is string[])
                    richMessageBox.AddLinkLabel(((string[])current)[0], ((string[])current)[1]);
                else
                    richMessageBox.AddText(current.ToString());
            }
            richMessageBox.Title = caption;
            richMessageBox.Buttons = buttons;
            richMessageBox.Icon = icon;
            richMessageBox.EnableShowControl = inEnableShowControl;
            DialogResult result = ((Form) richMessageBox).ShowDialog();
            SaveCanShowMessageBox(registryRoot, registryValue, richMessageBox.DoNotShowAgain.ToString());
            return result;
        }

        /// <summary>
        /// The result comes from parsing the clicked button's caption as a DialogResult name. Each
        /// caption ("OK", "Cancel", "Yes" and the rest) must therefore match an enum member
        /// exactly, or Enum.Parse throws.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            DialogResult = (DialogResult) Enum.Parse(typeof(DialogResult), ((Control) sender).Text);
            Visible = false;
            Close();
        }

        #region
        /// <summary>
        /// Disposes the designer container, which owns the image list, and then lets Form dispose
        /// the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout. The SetKeyName calls assign the string keys used by the
        /// constructor and the Icon setter, so renaming a key breaks those lookups. The
        /// right-docked buttons are positioned by their order in pnlButtons.Controls. Only btnOk
        /// starts visible, so a fresh instance shows OK until Buttons is set.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RichMessageBox));
            pnlButtons = new Panel();
            cbDontShow = new CheckBox();
            btnAbort = new Button();
            btnRetry = new Button();
            btnIgnore = new Button();
            btnOk = new Button();
            btnCancel = new Button();
            btnYes = new Button();
            btnNo = new Button();
            pnlIcon = new Panel();
            pbIcon = new PictureBox();
            imageList = new ImageList(components);
            pnlContent = new Panel();
            pnlButtons.SuspendLayout();
            pnlIcon.SuspendLayout();
            ((ISupportInitialize) pbIcon).BeginInit();
            SuspendLayout();
            // 
            // pnlButtons
            // 
            pnlButtons.Controls.Add(cbDontShow);
            pnlButtons.Controls.Add(btnAbort);
            pnlButtons.Controls.Add(btnRetry);
            pnlButtons.Controls.Add(btnIgnore);
            pnlButtons.Controls.Add(btnOk);
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnYes);
            pnlButtons.Controls.Add(btnNo);
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.Location = new Point(0, 107);
            pnlButtons.Name = "pnlButtons";
            pnlButtons.Padding = new Padding(8);
            pnlButtons.Size = new Size(284, 39);
            pnlButtons.TabIndex = 0;
            // 
            // cbDontShow
            // 
            cbDontShow.AutoSize = true;
            cbDontShow.Dock = DockStyle.Left;
            cbDontShow.Location = new Point(8, 8);
            cbDontShow.Name = "cbDontShow";
            cbDontShow.Size = new Size(179, 23);
            cbDontShow.TabIndex = 8;
            cbDontShow.Text = "Do not show this message again";
            cbDontShow.UseVisualStyleBackColor = true;
            // 
            // btnAbort
            // 
            btnAbort.Dock = DockStyle.Right;
            btnAbort.Location = new Point(-249, 8);
            btnAbort.Name = "btnAbort";
            btnAbort.Size = new Size(75, 23);
            btnAbort.TabIndex = 7;
            btnAbort.Text = "Abort";
            btnAbort.UseVisualStyleBackColor = true;
            btnAbort.Visible = false;
            btnAbort.Click += button_Click;
            // 
            // btnRetry
            // 
            btnRetry.Dock = DockStyle.Right;
            btnRetry.Location = new Point(-174, 8);
            btnRetry.Name = "btnRetry";
            btnRetry.Size = new Size(75, 23);
            btnRetry.TabIndex = 6;
            btnRetry.Text = "Retry";
            btnRetry.UseVisualStyleBackColor = true;
            btnRetry.Visible = false;
            btnRetry.Click += button_Click;
            // 
            // btnIgnore
            // 
            btnIgnore.Dock = DockStyle.Right;
            btnIgnore.Location = new Point(-99, 8);
            btnIgnore.Name = "btnIgnore";
            btnIgnore.Size = new Size(75, 23);
            btnIgnore.TabIndex = 5;
            btnIgnore.Text = "Ignore";
            btnIgnore.UseVisualStyleBackColor = true;
            btnIgnore.Visible = false;
            btnIgnore.Click += button_Click;
            // 
            // btnOk
            // 
            btnOk.Dock = DockStyle.Right;
            btnOk.Location = new Point(-24, 8);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(75, 23);
            btnOk.TabIndex = 4;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += button_Click;
            // 
            // btnCancel
            // 
            btnCancel.Dock = DockStyle.Right;
            btnCancel.Location = new Point(51, 8);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Visible = false;
            btnCancel.Click += button_Click;
            // 
            // btnYes
            // 
            btnYes.Dock = DockStyle.Right;
            btnYes.Location = new Point(126, 8);
            btnYes.Name = "btnYes";
            btnYes.Size = new Size(75, 23);
            btnYes.TabIndex = 2;
            btnYes.Text = "Yes";
            btnYes.UseVisualStyleBackColor = true;
            btnYes.Visible = false;
            btnYes.Click += button_Click;
            // 
            // btnNo
            // 
            btnNo.Dock = DockStyle.Right;
            btnNo.Location = new Point(201, 8);
            btnNo.Name = "btnNo";
            btnNo.Size = new Size(75, 23);
            btnNo.TabIndex = 1;
            btnNo.Text = "No";
            btnNo.UseVisualStyleBackColor = true;
            btnNo.Visible = false;
            btnNo.Click += button_Click;
            // 
            // pnlIcon
            // 
            pnlIcon.BackColor = Color.White;
            pnlIcon.Controls.Add(pbIcon);
            pnlIcon.Dock = DockStyle.Left;
            pnlIcon.Location = new Point(0, 0);
            pnlIcon.Name = "pnlIcon";
            pnlIcon.Padding = new Padding(16);
            pnlIcon.Size = new Size(64, 107);
            pnlIcon.TabIndex = 1;
            // 
            // pbIcon
            // 
            pbIcon.Dock = DockStyle.Top;
            pbIcon.Image = (Image) resources.GetObject("pbIcon.Image");
            pbIcon.Location = new Point(16, 16);
            pbIcon.Name = "pbIcon";
            pbIcon.Size = new Size(32, 32);
            pbIcon.TabIndex = 0;
            pbIcon.TabStop = false;
            // 
            // imageList
            // 
            imageList.ImageStream = (ImageListStreamer) resources.GetObject("imageList.ImageStream");
            imageList.TransparentColor = Color.Transparent;
            imageList.Images.SetKeyName(0, "error_16.png");
            imageList.Images.SetKeyName(1, "Information_16x.png");
            imageList.Images.SetKeyName(2, "Warning_16x.png");
            imageList.Images.SetKeyName(3, "StatusHelp_16x.png");
            imageList.Images.SetKeyName(4, "Application_16x.png");
            // 
            // pnlContent
            // 
            pnlContent.AutoScroll = true;
            pnlContent.BackColor = Color.White;
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Location = new Point(64, 0);
            pnlContent.Name = "pnlContent";
            pnlContent.Padding = new Padding(6, 16, 6, 6);
            pnlContent.Size = new Size(220, 107);
            pnlContent.TabIndex = 2;
            // 
            // RichMessageBox
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(284, 146);
            Controls.Add(pnlContent);
            Controls.Add(pnlIcon);
            Controls.Add(pnlButtons);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = "RichMessageBox";
            pnlButtons.ResumeLayout(false);
            pnlButtons.PerformLayout();
            pnlIcon.ResumeLayout(false);
            ((ISupportInitialize) pbIcon).EndInit();
            ResumeLayout(false);
        }
        #endregion
    }
}
