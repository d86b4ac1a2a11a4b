/*
 * A fixed-size splash form with a logo, a credit line and a status line that other threads can
 * update while startup work runs.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.Helper
{
	/// <summary>
	/// SplashScreen base class.
	/// ÊSubclass that overloads the base class.
	/// </summary>
	/// 
	public class DefaultSplashScreen : SplashScreen
	{
		#region Designer Variables
		/// <summary>
		/// This container owns timer1, so Dispose releases the timer along with it.
		/// </summary>
		private IContainer components;
		private Timer timer1;
		private Panel pnMain2;
		private Label label1;
		private Label label2;
		private PictureBox pictureBox2;
		private PictureBox pictureBox3; 
		#endregion

		#region Constructor
		public DefaultSplashScreen()
		{
			InitializeComponent();
		}
		#endregion

		#region Functions
		/// <summary>
		/// Update the secondary headline of the splashScreen with a thread safe way.
		/// ÊThis method is call inside of a thread.
		/// </summary>
		public override void UpdateText(string newText)
		{
			// Any failure, such as updating a form that is already disposed, is swallowed.
			try
			{
				// Calls from a worker thread are marshalled to the UI thread through Invoke,
				// passing the text and the target label. On the UI thread the text is set
				// directly.
				if (this.label2.InvokeRequired)
				{
					this.label2.Invoke(new UpdateTextAsync(this.UpdateTextAsyncMethod), new object[] { newText, this.label2 });
				}
				else
				{
					this.label2.Text = newText;
				}
			}
			catch
			{
				// ignore and don't do anything
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			// Components are released only when disposing is true, while the base cleanup runs in
			// both cases.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Designer generated code
		/// <summary>
		/// Required method for fSplashScreen Support - do not modify
		/// ÊÊthe contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefaultSplashScreen));
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.pnMain2 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.pnlContainer.SuspendLayout();
			this.pnMain2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlContainer
			// 
			this.pnlContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlContainer.Controls.Add(this.pictureBox3);
			this.pnlContainer.Controls.Add(this.pnMain2);
			this.pnlContainer.Margin = new System.Windows.Forms.Padding(0);
			this.pnlContainer.Size = new System.Drawing.Size(325, 105);
			// 
			// timer1
			// 
			// 
			// pnMain2
			// 
			this.pnMain2.Controls.Add(this.label1);
			this.pnMain2.Controls.Add(this.label2);
			this.pnMain2.Controls.Add(this.pictureBox2);
			this.pnMain2.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnMain2.Location = new System.Drawing.Point(0, 0);
			this.pnMain2.Name = "pnMain2";
			this.pnMain2.Size = new System.Drawing.Size(323, 80);
			this.pnMain2.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label1.ForeColor = System.Drawing.Color.Black;
			this.label1.Location = new System.Drawing.Point(0, 43);
			this.label1.Name = "label1";
			this.label1.Padding = new System.Windows.Forms.Padding(12, 0, 0, 0);
			this.label1.Size = new System.Drawing.Size(264, 18);
			this.label1.TabIndex = 17;
			this.label1.Text = "(c) by Jane Doe www.splash.example";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Dock = System.Windows.Forms.DockStyle.Top;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
			this.label2.ForeColor = System.Drawing.Color.Black;
			this.label2.Location = new System.Drawing.Point(0, 0);
			this.label2.Name = "label2";
			this.label2.Padding = new System.Windows.Forms.Padding(12, 18, 0, 0);
			this.label2.Size = new System.Drawing.Size(264, 43);
			this.label2.TabIndex = 16;
			this.label2.Text = "Your Initializing Text goes here";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureBox2
			// 
			this.pictureBox2.Dock = System.Windows.Forms.DockStyle.Right;
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(264, 0);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(59, 80);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox2.TabIndex = 13;
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox3
			// 
			this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
			this.pictureBox3.Location = new System.Drawing.Point(6, 78);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(310, 19);
			this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox3.TabIndex = 10;
			this.pictureBox3.TabStop = false;
			// 
			// DefaultSplashScreen
			// 
			this.ClientSize = new System.Drawing.Size(325, 105);
			this.DisplayMemberName = "label1";
			this.Name = "DefaultSplashScreen";
			this.Opacity = 1D;
			this.pnlContainer.ResumeLayout(false);
			this.pnMain2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			this.ResumeLayout(false);

		} 
		#endregion
	}
}
