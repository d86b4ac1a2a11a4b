/*
 * A transparent header for a list menu. It paints its own background and an optional bottom
 * separator line, shows a caption in a docked label, and sets its height from the wrapped caption
 * text. It holds no menu items itself: AddMenuItem and AddSeperator insert items as siblings into
 * the parent's control collection, at a child index worked out from this header and the nearest
 * other header before it. RemoveItem takes such siblings out again. Adding and removing both need
 * the header to already have a parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.ListMenuControl {
    [Designer(typeof(Designers.ListMenuHeaderDesigner))]
    public class ListMenuHeader : System.Windows.Forms.UserControl {
        private System.Windows.Forms.Label lblCaption;
        /// <summary>
        /// Colour that OnPaint fills the client area with; it is separate from BackColor, which the
        /// constructor sets to transparent.
        /// </summary>
        private System.Drawing.Color backGroundColor = Color.Transparent;
        private System.Drawing.Color seperatorColor = Color.Transparent;

        public ListMenuHeader() {
            InitializeComponent();
            BackColor = Color.Transparent;
            TabStop = false;
        }
        #region Methods
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            e.Graphics.FillRectangle(new SolidBrush(this.backGroundColor), ClientRectangle);
            // The separator is drawn along the bottom pixel row, and only when its colour is not
            // transparent.
            if (this.SeperatorColor != Color.Transparent) {
                e.Graphics.DrawLine(new Pen(new SolidBrush(this.SeperatorColor)), new Point(0, Height - 1), new Point(Width - 0, Height - 1));
            }
        }
        #endregion

        public System.Drawing.Color BackGround {
            get { return this.backGroundColor; }
            set { backGroundColor = value; }
        }
        public System.Drawing.Color SeperatorColor {
            get { return this.seperatorColor; }
            set { seperatorColor = value; }
        }
        public string Caption {
            get { return this.lblCaption.Text; }
            // A null or empty caption hides the header, and every set recomputes the height.
            set {
                this.lblCaption.Text = value;
                this.Visible = !string.IsNullOrEmpty(this.lblCaption.Text);
                AdjustHeight();
            }
        }
        /// <summary>
        /// The height is the measured wrapped text height (truncated) plus the label's left and
        /// right padding, never below 32. With zero padding, text measuring 40.7 high gives 40 and
        /// text measuring 18.6 gives 32. A 1x1 bitmap supplies the Graphics used for measuring.
        /// </summary>
        private void AdjustHeight() {
            int height = 0;
            if (!string.IsNullOrEmpty(this.lblCaption.Text)) {
                using (Bitmap bmp = new Bitmap(1, 1))
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp)) {
                    // The wrap width is the label width less its horizontal padding, so the
                    // measured height reflects line breaks.
                    int textWidth = this.lblCaption.Width - this.lblCaption.Padding.Left - this.lblCaption.Padding.Right;
                    SizeF textSize = g.MeasureString(this.lblCaption.Text, this.lblCaption.Font, textWidth);
                    height += (int)textSize.Height + this.lblCaption.Padding.Left + this.lblCaption.Padding.Right;
                }
            }
            if (height < 32) height = 32;
            this.Height = height;
        }
        public override System.Drawing.Font Font {
            get { return this.lblCaption.Font; }
            set {
                this.lblCaption.Font = value;
                // base.Font is set as well, so the control's own font follows the label's.
                base.Font = value;
            }
        }
        public System.Drawing.ContentAlignment TextAlign {
            get { return this.lblCaption.TextAlign; }
            set { this.lblCaption.TextAlign = value; }
        }

        /// <summary>
        /// Adds menuitem to header control
        /// </summary>
        /// <param name="relativePos">Positive value(s) of this param will determine the position of the inserted item(+2 etc)</param>
        public int AddMenuItem(ListMenuItem item, int relativePos = int.MaxValue) {
            return AddItem(item, relativePos);
        }

        /// <summary>
        /// Adds menu seperator to header control
        /// </summary>
        /// <param name="relativePos">Positive value(s) of this param will determine the position of the inserted item(Ex: +2 etc)</param>
        public int AddSeperator(ListMenuSeperator item, int relativePos = int.MaxValue) {
            return AddItem(item, relativePos);
        }

        /// <summary>
        /// Removes a control from the parent's controls
        /// </summary>
        public bool RemoveItem(Control inCtrl) {
            // Only the parent's collection is searched, so this returns false when there is no
            // parent or the control is not a sibling.
            if (this.Parent == null) return false;
            if (this.Parent.Controls.Contains(inCtrl)) {
                this.Parent.Controls.Remove(inCtrl);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds MenuControls and seperator to header control
        /// </summary>
        private int AddItem(Control item, int relativePos) {
            // The result is the item's final child index, or -1 for a null item, a negative
            // relativePos, no parent, or this header not being found among the parent's controls.
            if (item == null || relativePos < 0 || this.Parent == null) return -1;
            int thisIdx = -1;
            int tpIdx = -1;
            // Finds this header's child index and that of the last header ahead of it in the
            // collection; tpIdx stays -1 when there is none.
            foreach (Control c in this.Parent.Controls) {
                if (thisIdx <= -1) {
                    if (c is ListMenuHeader && c != this) {
                        tpIdx = this.Parent.Controls.GetChildIndex(c);
                    }
                }
                if (c == this) {
                    thisIdx = this.Parent.Controls.GetChildIndex(c);
                    break;
                }
            }
            if (thisIdx > -1) {
                // nPos and tpPos count positions from the end of the collection, so a higher child
                // index gives a smaller position.
                int nPos = this.Parent.Controls.Count - thisIdx;
                int tpPos = this.Parent.Controls.Count - tpIdx;
                // With relativePos 0 in that example, rPos is 3 and nIdx is 3 (the item is
                // counted in), so the item sits right after the header in the docked order.
                int rPos = nPos + 1 + relativePos;
                if (relativePos > tpPos) rPos = tpPos;
                // tpPos caps rPos so the item stops at the earlier header. With Count 5, thisIdx 3
                // and tpIdx 1, tpPos is 4. A relativePos of 2 gives rPos 5, which is capped to 4,
                // so nIdx is 2.
                if (rPos > tpPos) rPos = tpPos;
                int nIdx = this.Parent.Controls.Count + 1 - rPos;
                // Add puts the item at the last index; SetChildIndex then moves it to nIdx,
                // shifting the controls from nIdx upward by one.
                this.Parent.Controls.Add(item);
                if (nIdx >= 0) {
                    this.Parent.Controls.SetChildIndex(item, nIdx);
                }
                else {
                    this.Parent.Controls.SetChildIndex(item, 0);
                }
                return this.Parent.Controls.GetChildIndex(item);
            }
            return -1;
        }

        protected override void Dispose(bool disposing) {
            // The components container is disposed only on an explicit dispose, not during
            // finalization.
            if (disposing && (this.components != null)) this.components.Dispose();
            base.Dispose(disposing);
        }


        #region Code generated by Windows Forms Designer
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent() {
            this.lblCaption = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.AutoEllipsis = true;
            this.lblCaption.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCaption.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCaption.Location = new System.Drawing.Point(0, 0);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(530, 32);
            this.lblCaption.TabIndex = 0;
            this.lblCaption.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;            
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblCaption);    
            this.Name = "ListMenuHeader";
            this.Size = new System.Drawing.Size(530, 32);
            this.ResumeLayout(false);            
        }
        #endregion

    }
}
