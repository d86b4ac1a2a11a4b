/*
 * Shows a modal dialog that asks for a web page port, fills in a default port for the current
 * product, and returns the user's choice through the static RequestWebPagePort. The constructor
 * adds the product name to the title texts. The text box handler copies each valid integer entry
 * into the shared static Port. The OK handler checks the port's range and active TCP connections
 * before it closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.Forms
{
    public class FrmRequestPort : Form
    {
        private IContainer components;
        private Panel _pnlButtons;
        private Button _BtnOk;
        private GroupBox _grpPort;
        private Panel _pnlHeader;
        private Panel _pnlTitle;
        private Label _lblTitle;
        private PictureBox _picLogo;
        private Label _lblDescription;
        private Panel _pnlPort;
        private Label _lblHint;
        private TextBox _TxtPort;
        private Label _lblPort;
        private Label _lblRange;

        /// <summary>
        /// Static so that RequestWebPagePort can read it after the dialog closes. The value also
        /// carries over into the next dialog.
        /// </summary>
        static int Port = 8080;
        FrmRequestPort()
        {
            InitializeComponent();

            eProduct ExportProduct = ManagedConnection.Instance.Product;
            // AutoMerge is shown under the DocumentsCorePack name and takes that product's default
            // port.
            if (ManagedConnection.Instance.Product == eProduct.AutoMerge)
                ExportProduct = eProduct.DocumentsCorePack;
            _lblTitle.Text = String.Format(_lblTitle.Text, ExportProduct.ToString() + " " + ManagedConnection.Instance.ProductType.ToString());
            this.Text = String.Format(this.Text, ExportProduct.ToString() + " " + ManagedConnection.Instance.ProductType.ToString());

            //определяем предложенный порт
            try
            {
                // Looks up the eProductDefaultPort member that has the product's name. If no
                // member matches, Enum.Parse throws and the catch ignores it. The text box then
                // keeps its designer text "8080", and Port keeps its previous value.
                Port = (int)(eProductDefaultPort)Enum.Parse(typeof(eProductDefaultPort), ExportProduct.ToString());
                _TxtPort.Text = Port.ToString();
            }
            catch { }
        }

        void _TxtPort_TextChanged(object sender, EventArgs e)
        {
            Int32 Value = 0;
            // Text that is not an integer, such as "80a" or an empty box, is put back to the last
            // valid Port. Setting Text raises TextChanged again, and that call parses cleanly.
            if (!Int32.TryParse(_TxtPort.Text, out Value))
            {
                _TxtPort.Text = Port.ToString();
                return;
            }
            // There is no range check here, so a value like 70000 is stored until OK rejects it.
            Port = int.Parse(_TxtPort.Text);
        }
        private bool IsPortAvailable(int port)
        {

            // Only active TCP connections are compared, not listening sockets.
            foreach (TcpConnectionInformation tcpi in IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections())
            {
                if (tcpi.LocalEndPoint.Port == port)
                {
                    return false;
                }
            }
            return true;
        }
        void _BtnOk_Click(object sender, EventArgs e)
        {
            if (Port < 0 || Port > 65535)
            {
                MessageBox.Show(Dx.rs(3), Dx.rs(1));
                return;
            }
            if (!IsPortAvailable(Port))
                if (MessageBox.Show(Dx.rs(4), Dx.rs(5), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    return;
            Close();
        }
        public static int RequestWebPagePort()
        {
            FrmRequestPort R = new FrmRequestPort();
            R.ShowDialog();
            // Returns whatever Port holds after the dialog closes.
            return Port;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmRequestPort));
            _pnlButtons = new Panel();
            _BtnOk = new Button();
            _grpPort = new GroupBox();
            _pnlPort = new Panel();
            _lblRange = new Label();
            _lblHint = new Label();
            _TxtPort = new TextBox();
            _lblPort = new Label();
            _pnlHeader = new Panel();
            _lblDescription = new Label();
            _pnlTitle = new Panel();
            _lblTitle = new Label();
            _picLogo = new PictureBox();
            _pnlButtons.SuspendLayout();
            _grpPort.SuspendLayout();
            _pnlPort.SuspendLayout();
            _pnlHeader.SuspendLayout();
            _pnlTitle.SuspendLayout();
            ((ISupportInitialize)_picLogo).BeginInit();
            this.SuspendLayout();
            // 
            // _pnlButtons
            // 
            _pnlButtons.Controls.Add(_BtnOk);
            _pnlButtons.Dock = DockStyle.Bottom;
            _pnlButtons.Location = new Point(5, 253);
            _pnlButtons.Name = "_pnlButtons";
            _pnlButtons.Size = new Size(456, 36);
            _pnlButtons.TabIndex = 1;
            // 
            // _BtnOk
            // 
            _BtnOk.Location = new Point(381, 6);
            _BtnOk.Name = "_BtnOk";
            _BtnOk.Size = new Size(75, 23);
            _BtnOk.TabIndex = 0;
            _BtnOk.Text = "OK";
            _BtnOk.UseVisualStyleBackColor = true;
            _BtnOk.Click += new EventHandler(_BtnOk_Click);
            // 
            // _grpPort
            // 
            _grpPort.Controls.Add(_pnlPort);
            _grpPort.Controls.Add(_pnlHeader);
            _grpPort.Dock = DockStyle.Fill;
            _grpPort.Location = new Point(5, 5);
            _grpPort.Name = "_grpPort";
            _grpPort.Padding = new Padding(3, 6, 3, 3);
            _grpPort.Size = new Size(456, 248);
            _grpPort.TabIndex = 3;
            _grpPort.TabStop = false;
            _grpPort.Text = "Web page port";
            // 
            // _pnlPort
            // 
            _pnlPort.Controls.Add(_lblRange);
            _pnlPort.Controls.Add(_lblHint);
            _pnlPort.Controls.Add(_TxtPort);
            _pnlPort.Controls.Add(_lblPort);
            _pnlPort.Dock = DockStyle.Fill;
            _pnlPort.Location = new Point(3, 138);
            _pnlPort.Name = "_pnlPort";
            _pnlPort.Size = new Size(450, 107);
            _pnlPort.TabIndex = 5;
            // 
            // _lblRange
            // 
            _lblRange.AutoSize = true;
            _lblRange.Location = new Point(183, 28);
            _lblRange.Name = "_lblRange";
            _lblRange.Size = new Size(123, 13);
            _lblRange.TabIndex = 3;
            _lblRange.Text = "(0 - 65535)";
            // 
            // _lblHint
            // 
            _lblHint.Dock = DockStyle.Bottom;
            _lblHint.Location = new Point(0, 75);
            _lblHint.Name = "_lblHint";
            _lblHint.Padding = new Padding(18, 0, 0, 0);
            _lblHint.Size = new Size(450, 32);
            _lblHint.TabIndex = 2;
            _lblHint.Text = "The port must not be used by another application.";
            _lblHint.TextAlign = ContentAlignment.BottomLeft;
            // 
            // _TxtPort
            // 
            _TxtPort.Location = new Point(77, 25);
            _TxtPort.Name = "_TxtPort";
            _TxtPort.Size = new Size(100, 20);
            _TxtPort.TabIndex = 1;
            _TxtPort.Text = "8080";
            _TxtPort.TextChanged += new EventHandler(_TxtPort_TextChanged);
            // 
            // _lblPort
            // 
            _lblPort.AutoSize = true;
            _lblPort.Location = new Point(18, 28);
            _lblPort.Name = "_lblPort";
            _lblPort.Size = new Size(60, 13);
            _lblPort.TabIndex = 0;
            _lblPort.Text = "Port:";
            // 
            // _pnlHeader
            // 
            _pnlHeader.Controls.Add(_lblDescription);
            _pnlHeader.Controls.Add(_pnlTitle);
            _pnlHeader.Dock = DockStyle.Top;
            _pnlHeader.Location = new Point(3, 19);
            _pnlHeader.Name = "_pnlHeader";
            _pnlHeader.Size = new Size(450, 119);
            _pnlHeader.TabIndex = 4;
            // 
            // _lblDescription
            // 
            _lblDescription.Dock = DockStyle.Fill;
            _lblDescription.Location = new Point(0, 41);
            _lblDescription.Name = "_lblDescription";
            _lblDescription.Size = new Size(450, 78);
            _lblDescription.TabIndex = 5;
            _lblDescription.Text = resources.GetString("_lblDescription.Text");
            _lblDescription.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // _pnlTitle
            // 
            _pnlTitle.Controls.Add(_lblTitle);
            _pnlTitle.Controls.Add(_picLogo);
            _pnlTitle.Dock = DockStyle.Top;
            _pnlTitle.Location = new Point(0, 0);
            _pnlTitle.Name = "_pnlTitle";
            _pnlTitle.Size = new Size(450, 41);
            _pnlTitle.TabIndex = 4;
            // 
            // _lblTitle
            // 
            _lblTitle.Dock = DockStyle.Fill;
            _lblTitle.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            _lblTitle.Location = new Point(51, 0);
            _lblTitle.Name = "_lblTitle";
            _lblTitle.Size = new Size(399, 41);
            _lblTitle.TabIndex = 4;
            _lblTitle.Text = "Web page port for {0}";
            _lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // _picLogo
            // 
            _picLogo.BackgroundImageLayout = ImageLayout.Zoom;
            _picLogo.Dock = DockStyle.Left;
            _picLogo.Image = (Image)resources.GetObject("_picLogo.Image");
            _picLogo.Location = new Point(0, 0);
            _picLogo.Name = "_picLogo";
            _picLogo.Size = new Size(51, 41);
            _picLogo.SizeMode = PictureBoxSizeMode.Zoom;
            _picLogo.TabIndex = 0;
            _picLogo.TabStop = false;
            // 
            // FrmRequestPort
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(466, 289);
            this.ControlBox = false;
            this.Controls.Add(_grpPort);
            this.Controls.Add(_pnlButtons);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "FrmRequestPort";
            this.Padding = new Padding(5, 5, 5, 0);
            this.Text = "Port for {0}";
            _pnlButtons.ResumeLayout(false);
            _grpPort.ResumeLayout(false);
            _pnlPort.ResumeLayout(false);
            _pnlPort.PerformLayout();
            _pnlHeader.ResumeLayout(false);
            _pnlTitle.ResumeLayout(false);
            ((ISupportInitialize)_picLogo).EndInit();
            this.ResumeLayout(false);
        }
    }
}
