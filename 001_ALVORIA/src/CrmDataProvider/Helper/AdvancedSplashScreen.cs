/*
 * Displays a small splash window with a title, a status description and two images, which the user
 * can drag with the left mouse button. Text set through Title or Description goes only into static
 * fields, and a timer started in the constructor copies those fields onto the labels on each tick,
 * so such text appears on the next tick rather than at once. Because the fields are static, every
 * instance shows the most recently set text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace CrmDataProvider.Helper
{
    public class AdvancedSplashScreen : ALVORIA.CrmDataProvider.Helper.SplashScreen
    {

        #region Fields

        PictureBox pictureBox1;
        Label lblTitle;
        Label lblDescription;
        PictureBox pictureBox2;
        private static string fixedTitle;
        private static string fixedDescription;
        private Timer timer1;
        private Point mouseOffset;
        private IContainer components;

        #endregion

        #region Construction

        public AdvancedSplashScreen()
        {
            try
            {
                InitializeComponent();
                // InitializeComponent must run first because it creates timer1; starting the timer
                // is what drives the label refresh. Exceptions from either step are swallowed, so
                // a failed setup leaves an instance whose labels never refresh.
                timer1.Start();
            }
            catch (Exception ex) { }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // timer1 was created with this container, so disposing it disposes the timer along
                // with the form.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedSplashScreen));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.pnlContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlContainer
            // 
            this.pnlContainer.BackColor = System.Drawing.Color.White;
            this.pnlContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlContainer.Controls.Add(this.pictureBox2);
            this.pnlContainer.Controls.Add(this.lblDescription);
            this.pnlContainer.Controls.Add(this.lblTitle);
            this.pnlContainer.Controls.Add(this.pictureBox1);
            this.pnlContainer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.pnlContainer.Size = new System.Drawing.Size(328, 100);
            this.pnlContainer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AdvancedSplashScreen_MouseDown);
            this.pnlContainer.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AdvancedSplashScreen_MouseMove);
            this.pnlContainer.MouseUp += new System.Windows.Forms.MouseEventHandler(this.AdvancedSplashScreen_MouseUp);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(9, 71);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(306, 19);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.lblTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.lblTitle.Location = new System.Drawing.Point(15, 18);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(83, 25);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = "aaaaaaa";
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.BackColor = System.Drawing.Color.Transparent;
            this.lblDescription.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.lblDescription.Location = new System.Drawing.Point(15, 46);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(66, 13);
            this.lblDescription.TabIndex = 2;
            this.lblDescription.Text = "aaaaaaaaaa";
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(265, 11);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(48, 48);
            this.pictureBox2.TabIndex = 3;
            this.pictureBox2.TabStop = false;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // AdvancedSplashScreen
            // 
            this.ClientSize = new System.Drawing.Size(328, 100);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AdvancedSplashScreen";
            this.Opacity = 1;
            this.pnlContainer.ResumeLayout(false);
            this.pnlContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region Properties

        public string Description
        {
            get
            {
                // Returns what the label shows now, which can lag behind a value just set until
                // the next timer tick.
                return lblDescription.Text;
            }
            set
            {
                try
                {
                    fixedDescription = value;
                }
                catch (Exception ex) { }
            }
        }
        public string Title
        {
            get
            {
                return lblTitle.Text;
            }
            set
            {
                try
                {
                    fixedTitle = value;
                }
                catch (Exception ex) { }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs on the UI thread every timer interval. It copies the stored title and description
        /// onto the labels each tick; UpdateText stores its text too, so the status stays visible.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                lblTitle.Text = fixedTitle;
                lblDescription.Text = fixedDescription;
            }
            catch (Exception ex)
            {
                return;
            }
        }

        private void AdvancedSplashScreen_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // Stores the negated click point so MouseMove can subtract it from the screen
                // cursor position: clicking at (20, 10) and then moving the cursor to (500, 300)
                // puts the window at (480, 290).
                var p = new Point(-e.X, -e.Y);
                var currentCursor = Cursors.SizeAll;
                mouseOffset = p;
                Cursor.Current = currentCursor;

            }
            catch (Exception ex) { }
        }

        private void AdvancedSplashScreen_MouseMove(object sender,
                                             MouseEventArgs e)
        {
            try
            {
                // Only a left-button drag moves the window; moves with other buttons are ignored.
                if (e.Button == MouseButtons.Left)
                {
                    Point mousePos = Control.MousePosition;
                    mousePos.Offset(mouseOffset.X,
                                    mouseOffset.Y);
                    Location = mousePos;
                }
            }
            catch (Exception ex) { }
        }

        private void AdvancedSplashScreen_MouseUp(object sender,
                                           MouseEventArgs e)
        {
            try
            {
                var currentCursor = Cursors.Default;
                Cursor.Current = currentCursor;
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Updates the status text away from the main UI thread
        /// </summary>
        /// <param name="newText"></param>
        public override void UpdateText(string newText)
        {
            try
            {
                fixedDescription = newText;
                // fixedDescription is written first so the next tick does not overwrite the new
                // text with an older value. From another thread the update is marshalled onto the
                // label's thread with a blocking Invoke; on the UI thread the label is set
                // directly.
                if (lblDescription.InvokeRequired)
                {
                    lblDescription.Invoke(new UpdateTextAsync(UpdateTextAsyncMethod), new object[] { newText, lblDescription });
                }
                else
                {
                    lblDescription.Text = newText;
                }
            }
            catch { }
        }

        #endregion
    }
}
