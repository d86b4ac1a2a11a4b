/*
 * A Windows Forms row control that shows a bold header, a details text, an optional checkbox on
 * the left and an optional link at the bottom. InitializeComponent builds the layout, and the
 * constructor then wires the checkbox so that user toggles raise OnCheckedChanged. The IsChecked
 * setter raises a flag around changes made in code, so those changes do not raise the event.
 * Setting LinkName or LinkTarget reruns BindVisible, which decides whether the link is shown.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.UserControls
{
	public class InfoListItem : UserControl, IInfoListItem
	{
		public InfoListItem()
		{
			this.InitializeComponent();
			this._optionSelect.CheckedChanged += this._optionSelect_CheckedChanged;
		}

		public event EventHandler OnCheckedChanged;

		public event EventHandler OnButtonClick;

		/// <summary>
		/// The event is not raised in design mode, or while _isSetting is true, which is only the
		/// case inside the IsChecked setter.
		/// </summary>
		private void _optionSelect_CheckedChanged(object sender, EventArgs e)
		{
			if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
			{
				return;
			}
			if (!this._isSetting && this.OnCheckedChanged != null)
			{
				this.OnCheckedChanged(this, e);
			}
		}

		public object Tag2
		{
			get
			{
				return this._tag1;
			}
			set
			{
				this._tag1 = value;
			}
		}

		public bool IsChecked
		{
			get
			{
				return this._optionSelect.Checked;
			}
			set
			{
				if (this._optionSelect.Checked != value)
				{
					// The flag makes the CheckedChanged handler skip OnCheckedChanged for this
					// change made in code. It is only set when the value differs, because
					// assigning the same value raises no change.
					this._isSetting = true;
					this._optionSelect.Checked = value;
					this._isSetting = false;
				}
			}
		}

		public bool LinkVisible
		{
			get
			{
				return this._linkVisible;
			}
			set
			{
				this._linkVisible = value;
				// In design mode only the flag is stored, and the child control is left visible.
				if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
				{
					this._linkLabel.Visible = value;
				}
			}
		}

		public bool ShowCheckbox
		{
			get
			{
				return this._showCheckbox;
			}
			set
			{
				this._showCheckbox = value;
				if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
				{
					this._checkboxPanel.Visible = value;
				}
			}
		}

		public string Header
		{
			get
			{
				return this._header.Text;
			}
			set
			{
				this._header.Text = value;
			}
		}

		public string Details
		{
			get
			{
				return this._details.Text;
			}
			set
			{
				// Null passes through unchanged. Otherwise two fixed replacements run in order, so
				// the second one works on the output of the first.
				string text = value;
				if (text != null)
				{
					text = text.Replace(dx.ars(-1282608082), dx.ars(-1282657439));
					text = text.Replace(dx.ars(-1282608073), dx.ars(-1282670302));
				}
				this._details.Text = text;
			}
		}

		public string LinkName
		{
			get
			{
				return this._linkLabel.Text;
			}
			set
			{
				this._linkLabel.Text = value;
				this.BindVisible();
			}
		}

		public string LinkTarget
		{
			get
			{
				return this._linkTarget;
			}
			set
			{
				this._linkTarget = value;
				this.BindVisible();
			}
		}

		/// <summary>
		/// Visibility follows LinkTarget, not LinkVisible. For example, a target with empty link
		/// text shows the target itself as the text, and a null or empty target hides the link
		/// whatever LinkName holds.
		/// </summary>
		private void BindVisible()
		{
			bool visible = true;
			if (string.IsNullOrEmpty(this.LinkTarget))
			{
				visible = false;
			}
			else
			{
				if (string.IsNullOrEmpty(this._linkLabel.Text))
				{
					this._linkLabel.Text = this.LinkTarget;
				}
				visible = true;
			}
			this._linkLabel.Visible = visible;
		}

		/// <summary>
		/// Passes LinkTarget as it stands to Process.Start.
		/// </summary>
		private void _linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process.Start(this.LinkTarget);
		}

		public event EventHandler OnOptionCheckedChanged;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this._components != null)
			{
				this._components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this._checkboxPanel = new Panel();
			this._optionSelect = new CheckBox();
			this._detailPanel = new Panel();
			this._details = new Label();
			this._linkLabel = new LinkLabel();
			this._header = new Label();
			this._checkboxPanel.SuspendLayout();
			this._detailPanel.SuspendLayout();
			base.SuspendLayout();
			this._checkboxPanel.Controls.Add(this._optionSelect);
			this._checkboxPanel.Dock = DockStyle.Left;
			this._checkboxPanel.Location = new Point(0, 0);
			this._checkboxPanel.Name = dx.ars(-1282893276);
			this._checkboxPanel.Padding = new Padding(15, 0, 0, 0);
			this._checkboxPanel.Size = new Size(45, 83);
			this._checkboxPanel.TabIndex = 0;
			this._optionSelect.AutoSize = true;
			this._optionSelect.Dock = DockStyle.Fill;
			this._optionSelect.Location = new Point(15, 0);
			this._optionSelect.Name = dx.ars(-1282893254);
			this._optionSelect.Size = new Size(30, 83);
			this._optionSelect.TabIndex = 0;
			this._optionSelect.TextAlign = ContentAlignment.MiddleCenter;
			this._optionSelect.UseVisualStyleBackColor = true;
			this._detailPanel.Controls.Add(this._details);
			this._detailPanel.Controls.Add(this._linkLabel);
			this._detailPanel.Controls.Add(this._header);
			this._detailPanel.Dock = DockStyle.Fill;
			this._detailPanel.Location = new Point(45, 0);
			this._detailPanel.Name = dx.ars(-1282788772);
			this._detailPanel.Padding = new Padding(3);
			this._detailPanel.Size = new Size(459, 83);
			this._detailPanel.TabIndex = 1;
			this._details.Dock = DockStyle.Fill;
			this._details.Font = new Font(dx.ars(-1282660189), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this._details.Location = new Point(3, 20);
			this._details.Name = dx.ars(-1282792453);
			this._details.Size = new Size(453, 47);
			this._details.TabIndex = 3;
			this._details.Text = dx.ars(-1282660200);
			this._linkLabel.Dock = DockStyle.Bottom;
			this._linkLabel.Location = new Point(3, 67);
			this._linkLabel.Name = dx.ars(-1282678998);
			this._linkLabel.Size = new Size(453, 13);
			this._linkLabel.TabIndex = 2;
			this._linkLabel.TabStop = true;
			this._linkLabel.Text = dx.ars(-1282671495);
			this._linkLabel.Visible = false;
			this._linkLabel.LinkClicked += this._linkLabel_LinkClicked;
			this._header.AutoSize = true;
			this._header.Dock = DockStyle.Top;
			this._header.Font = new Font(dx.ars(-1282660189), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this._header.Location = new Point(3, 3);
			this._header.Name = dx.ars(-1282672793);
			this._header.Size = new Size(45, 17);
			this._header.TabIndex = 0;
			this._header.Text = dx.ars(-1282660200);
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.Transparent;
			base.Controls.Add(this._detailPanel);
			base.Controls.Add(this._checkboxPanel);
			this.Font = new Font(dx.ars(-1282660189), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			base.Name = dx.ars(-1282893305);
			base.Size = new Size(504, 83);
			this._checkboxPanel.ResumeLayout(false);
			this._checkboxPanel.PerformLayout();
			this._detailPanel.ResumeLayout(false);
			this._detailPanel.PerformLayout();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Maps IInfoListItem.Tag to the control's own Tag, which is separate from Tag2 and its
		/// field _tag1.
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

		private object _tag1;

		private string _linkTarget;

		private bool _linkVisible = true;

		private bool _showCheckbox = true;

		/// <summary>
		/// True only inside the IsChecked setter.
		/// </summary>
		private bool _isSetting;

		private IContainer _components;

		private global::System.Windows.Forms.Panel _checkboxPanel;

		private global::System.Windows.Forms.CheckBox _optionSelect;

		private global::System.Windows.Forms.Panel _detailPanel;

		private global::System.Windows.Forms.Label _details;

		private global::System.Windows.Forms.LinkLabel _linkLabel;

		private global::System.Windows.Forms.Label _header;
	}
}
