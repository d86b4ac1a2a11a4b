using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// Represents a Windows button control that displays a form in its drop-down region.
    /// </summary>
    public class SplitButtonForm : SplitButton
    {
        #region Private Fields

        private PushButtonState _state;
        private Control _splitControl = null;
        private Form _splitControlForm = null;
        /// <summary>
        /// When null, the popup uses SplitControl's own width; the same holds for height below.
        /// </summary>
        private int? _dropDownWidth = null;
        private int? _dropDownHeight = null;
        #endregion Private Fields

        public SplitButtonForm()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets form assigned to a button's drop-down related GUI.
        /// </summary>
        /// <value>The form that should be used in the drop-down for this button.</value>
        [DefaultValue(null)]
        public Control SplitControl
        {
            get
            {
                return _splitControl;
            }

            set
            {
                if (_splitControl != null)
                {
                    _splitControl.Visible = false;
                    _splitControl.VisibleChanged += (sender, e) =>
                    {
                        if (!_splitControl.Visible)
                            releaseFocusForm(null, null);
                    };
                }

                // The split area is shown only while a control is assigned.
                this.ShowSplit = (value != null);
                _splitControl = value;
            }
        }

        /// <summary>
        /// Gets or sets the width of the drop-down portion of the Form. Defaults to the width of SplitControl.
        /// </summary>
        /// <value>The control given as SplitControl is assigned to a form, and the this property sets the width of that Form.</value>
        public int? DropDownWidth
        {
            get
            {
                return _dropDownWidth;
            }

            set
            {
                _dropDownWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the drop-down portion of the Form. Defaults to the height of SplitControl.
        /// </summary>
        /// <value>The control given as SplitControl is assigned to a form, and the this property sets the height of that Form.</value>
        public int? DropDownHeight
        {
            get
            {
                return _dropDownHeight;
            }

            set
            {
                _dropDownHeight = value;
            }
        }

        #endregion

        #region Private Methods

        private void prepareDropDownForm()
        {
            if (_splitControlForm == null)
            {
                _splitControlForm = new Form();
                int w = _splitControl.Width;
                int h = _splitControl.Height;

                // Summing each Location up the parent chain gives the button's screen position,
                // since the top-level form's Location is already in screen coordinates.
                Control c = this;
                int x = 0, y = 0;
                while (c != null)
                {
                    x += c.Location.X;
                    y += c.Location.Y;
                    c = c.Parent;
                }

                // A fixed offset is added to the summed position before the popup is placed.
                Point p = new Point(x + 9,
                                    y + 31);

                Rectangle r = Screen.FromControl(this).WorkingArea;

                if (_dropDownWidth.HasValue)
                    w = _dropDownWidth.Value;
                if (_dropDownHeight.HasValue)
                    h = _dropDownHeight.Value;

                // Horizontal fit uses the working area, which excludes the taskbar. For example,
                // with a working width of 1920, p.X 1800, w 300 and Width 100, 2100 overflows, so
                // p.X becomes 1600 and the popup's right edge lines up with the button's right
                // edge.
                if (r.Width < p.X + w)
                {
                    // if it can get through this change by shifting it left, do it
                    if (p.X - w > 0)
                    {
                        p.X += Width - w;
                    }
                    // if the control can still fit, but we have to partially hide it, at least pin it to the left screen edge (all the way left)
                    else if (w - (p.X + w - r.Width) < p.X)
                    {
                        p.X = 0;
                    }
                }

                // Height is added here because the popup normally opens below the button.
                if (r.Height < p.Y + h + Height)
                {
                    // if it can get through this change by shifting it up, do it
                    if (p.Y - h > 0)
                    {
                        // Room above, so the popup opens over the button instead of below it.
                        p.Y = p.Y - h;
                    }
                    // if the control can still fit, but we have to partially hide it, at least pin it to the screen (all the way up)
                    else if (h - (p.Y + h - r.Height) < p.Y + Height)
                    {
                        p.Y = 0;
                    }
                    else
                    {
                        // if the control can fit it entirely if from where it is it's slid down, do it
                        p.Y += Height;
                    }
                }
                else
                {
                    // it can fit in the area if it's slid down a little, so let's show it there and be able to see the button
                    p.Y += Height;
                }

                _splitControlForm.Size = new System.Drawing.Size(w, h);
                // Borderless, with manual start so that Location is honoured instead of being
                // centred by the system.
                _splitControlForm.FormBorderStyle = FormBorderStyle.None;
                _splitControlForm.StartPosition = FormStartPosition.Manual;
                _splitControlForm.Location = p;
                // Losing activation closes the popup and detaches the hosted control.
                _splitControlForm.Deactivate += releaseFocusForm;

                // Layout is suspended while the control is docked to fill the popup and made
                // visible.
                _splitControl.SuspendLayout();
                _splitControl.Dock = DockStyle.Fill;
                _splitControl.Visible = true;
                _splitControlForm.Controls.Add(_splitControl);
                _splitControl.ResumeLayout();
            }
        }

        private void releaseFocusForm(object sender, System.EventArgs e)
        {
            // The control is removed before Close so that it is not disposed with the form and can
            // be hosted again on the next open.
            _splitControlForm.Controls.Remove(_splitControl);
            _splitControlForm.Close();
            // Clearing the field makes the next prepareDropDownForm build a new form.
            _splitControlForm = null;
        }

        /// <summary>
        /// Allows you to manually raise the drop down.
        /// </summary>
        public void DropDown()
        {
            // Raising mouse-enter first keeps OnMouseDown from setting skipNextOpen for this
            // synthetic left press.
            this.OnMouseEnter(new System.EventArgs());
            // A point one pixel inside the drop-down rectangle makes OnMouseDown treat this as an
            // arrow click.
            this.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, dropDownRectangle.Left + 1, dropDownRectangle.Top + 1, 0));
        }
        #endregion

        #region Protected Methods

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            // With no control or no split area, the plain button behaviour applies.
            if (_splitControl == null)
            {
                base.OnMouseDown(e);
                return;
            }

            if (!showSplit)
            {
                base.OnMouseDown(e);
                return;
            }

            if (_splitControl != null && e.Button == MouseButtons.Left && !isMouseEntered)
            {
                // A left press with no prior mouse-enter suppresses exactly one following open.
                skipNextOpen = true;
            }

            if (dropDownRectangle.Contains(e.Location) == false || isSplitMenuVisible || e.Button != MouseButtons.Left)
            {
                State = PushButtonState.Pressed;
                // draw control as pressed
            }
            else
            {
                showDropDown(); // when user clicks the drop down button show the dropdown window
            }
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            if (_splitControl == null)
            {
                base.OnMouseUp(mevent);
                return;
            }

            if (!showSplit)
            {
                base.OnMouseUp(mevent);
                return;
            }

            // if the right button was pressed raise the event to show the menu
            if (mevent.Button == MouseButtons.Right && isSplitMenuVisible == false && this.ClientRectangle.Contains(mevent.Location))
            {
                showDropDown();
                return;
            }

            // if we are not showing the context menu, or the form and not over the dropdown part
            if (_splitControl == null || _splitControl == null || isSplitMenuVisible == false)
            {
                SetButtonDrawState();

                // If the location of the mouse pointer when the button is released is within the bounds of the
                // button excluding the drop-down button, raise the click event.
                if (this.ClientRectangle.Contains(mevent.Location) && !dropDownRectangle.Contains(mevent.Location))
                {
                    this.OnClick(new System.EventArgs());
                }
            }
        }

        private void showDropDown()
        {
            // The flag is consumed here, so only a single open is skipped.
            if (skipNextOpen)
            {
                skipNextOpen = false;
                return;
            }

            // Draw the drop down button in its "pressed" style.
            State = PushButtonState.Pressed;

            // Dropping the old form makes the popup get a fresh position and size on every open.
            _splitControlForm = null;
            prepareDropDownForm();

            // In some cases preparing the drop down height can first show drop down form.
            // And so ignore closed but visible Exception.
            try
            {
                _splitControlForm.Show();
            }
            catch { }
        }

        #endregion //Protected Methods
    }
}
