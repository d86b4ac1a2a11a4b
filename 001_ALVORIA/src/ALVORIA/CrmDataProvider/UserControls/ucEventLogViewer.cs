using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.Security;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using ALVORIA.CrmDataProvider.Helper;

namespace ALVORIA.CrmDataProvider.UserControls
{
	public partial class ucEventLogViewer : System.Windows.Forms.UserControl
	{

		/// <summary>
		/// Each LoadPage call adds at most this many entries, and the scroll handler compares item
		/// count against PageSize * pagesLoaded, so changing it reloads the list.
		/// </summary>
		private int pageSize = 250;
		private bool showXofY = true;
		private ScrollWatcher endlessScroller;
		private int pagesLoaded;
		private string eventLogName;
		private EventLogger eventLogger;
		private ObservableCollection<string> filter = new ObservableCollection<string>();
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView elv;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		
		public ucEventLogViewer()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Add any initialization after the InitializeComponent() call
			Filter.CollectionChanged += new NotifyCollectionChangedEventHandler(Filter_CollectionChanged);

			// The scroller wraps elv and reports its scroll events to elv_Scroll, since ListView
			// raises no scroll event of its own.
			ScrollWatcher scroller = new ScrollWatcher(elv);
			endlessScroller = scroller;
			scroller.AddScrollHandler(new ScrollWatcher.ScrollHandler(elv_Scroll));
			// The first page is loaded only if a logger already exists; otherwise LoadPage returns
			// at once and the list stays empty until EventLogName or EventLogger is set.
			LoadPage();
			// The date column is 120 wide, so 137 leaves room for it plus the border and a
			// vertical scroll bar; the resize handler keeps the same rule.
			elv.Columns[0].Width = elv.Width - 137;
		}

		public int PageSize
		{
            get
            {
                {

                    return pageSize;
                }
            }
			set
			{
				if (pageSize != value)
				{

					pageSize = value;
					ReloadList(true);

				}
			}
		}
		
		public bool ShowXofY
		{
            get
            {
                {

                    return showXofY;
                }
            }
			set
			{

				showXofY = value;
			}
		}
		
		public string EventLogName
		{
            get
            {
                {

                    return eventLogName;
                }
            }
			set
			{

				if (eventLogName != value)
				{

					eventLogName = value;
					ReloadList(true);

				}
			}
		}
		
		public EventLogger EventLogger
		{
			get
			{
                // The logger is made lazily from EventLogName, so setting only the name is enough
                // to start loading.
                if (eventLogger == null && EventLogName != null)
				{
                    eventLogger = new EventLogger(EventLogName);
				}
                return eventLogger;
			}
			set
			{

				if (eventLogger != value)
				{
					eventLogger = value;
                    // The name follows the new logger's source; it is set on the field so the
                    // EventLogName setter does not trigger a second reload.
                    eventLogName = eventLogger?.EventSource;
					ReloadList(false);
				}

			}
		}
		
		public EventLog EventLog
		{
            get
            {
                {
                    if (eventLogger == null)
                    {
                        return null;
                    }
                    return eventLogger.EventLog;
                }
            }
			set
			{

				if (value != null)
				{

					EventLogger = new EventLogger(value);

				}
				else
				{

                    // Clearing goes to the field, which skips ReloadList, so rows already shown
                    // stay on screen.
                    eventLogger = null;
				}

			}
		}
		

		private void ReloadList(bool reload)
		{
			if (reload)
			{
                eventLogger?.Reload();
			}

            // The page count restarts with the cleared list; otherwise the scroll check against
            // PageSize * pagesLoaded would stop further loading.
            pagesLoaded = 0;
            elv.Items.Clear();
			LoadPage();
		}
		
		public ObservableCollection<string> Filter
		{
            get
            {
                {

                    return filter;
                }
            }
			set
			{
				filter = value;
			}
		}
		
		private void ucEventLogViewer_Resize(object sender, EventArgs e)
		{
			elv.Columns[0].Width = elv.Width - 137;
		}
		
		private void elv_Scroll(object sender, ScrollEventArgs e)
		{
			if (e.Type == ScrollEventType.Last)
			{

				int lowestScroll = -1;

				// seek to end
				while (pagesLoaded != lowestScroll)
				{
					lowestScroll = pagesLoaded;
                    LoadPage();
				}

			}
			else if (elv.Items.Count >= PageSize * pagesLoaded)
			{

				if (e.NewValue + 5 > elv.Items.Count) // nearly at bottom
				{
					LoadPage();
				}

			}
		}
		
		public ListView.ListViewItemCollection AllItems
		{
			get
			{
				// Forcing a scroll to the end loads every remaining page before the items are
				// returned, so reading this property can be slow on a large log.
				this.elv_Scroll(null, new ScrollEventArgs(ScrollEventType.Last, int.MaxValue));
				return elv.Items;
			}
		}
		
		private void Filter_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{

			ReloadList(true);

		}
		
		public void RefreshLog()
		{

            ReloadList(true);
			// ReloadList already loads the first page, so this call adds a second page straight
			// after.
			LoadPage();

		}
		
		public void LoadPage()
		{
			bool showLast = false;
			int i = 0;
			try
			{

                elv.SuspendLayout();
				label1.Visible = true;
				// Pumping messages lets the loading label paint before the read blocks the UI
				// thread.
				Application.DoEvents();
				if (this.EventLogger == null)
					return;

				using (IEnumerator<EventRecord> items = this.EventLogger.Items.GetEnumerator())
				{
					while (items.MoveNext())
					{
						var record = items.Current;

						// pagesLoaded grows only when at least one record was read, which the
						// seek-to-end loop depends on to stop.
						showLast = true;

						EventLogEntryType entryType = EventLogEntryType.Information;
						try
						{
							// Level 3 is warning and 2 is error; any other level, or one that
							// throws when read, stays Information.
							if (record.Level != null && record.Level == 3)
								entryType = EventLogEntryType.Warning;
							else if (record.Level != null && record.Level == 2)
								entryType = EventLogEntryType.Error;
						}
						catch { }

	                    // The image key is the entry type name, so it must match a key in
	                    // imageList1.
	                    elv.Items.Add(new ListViewItem(new [] { record.FormatDescription(), record.TimeCreated?.ToString("dd/MM/yyyy HH:mm:ss") }, entryType.ToString()));

						// Warning: there is dodgy logic here. Think before you fiddle.
						if (i + 1 >= this.PageSize)
							break;

						i++;
					}
				}

				if (showLast)
					pagesLoaded++;
				
				if (this.ShowXofY)
	                elv.Columns[0].Text = string.Format("Event Log Message ({0} Lines)", elv.Items.Count);

				// exception handling code block to prevent memory dumps when reader file can't be accessed, i.e. log is being written to and locked
			}
			catch (SecurityException)
			{
			}
			catch (EventLogReadingException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (Exception)
			{
			}
			finally
			{
                elv.ResumeLayout();
				label1.Visible = false;
			}

		}
		
		private void elv_DoubleClick(object sender, EventArgs e)
		{
			
			if (elv.SelectedItems.Count > 0)
			{
                ListViewItem item = elv.SelectedItems[0];
                MessageBox.Show(item.SubItems[0].Text, item.ImageKey + " " + item.SubItems[1].Text);
			}

		}
		
		private void pictureBox1_Click(object sender, EventArgs e)
		{
			
			ReloadList(true);

		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucEventLogViewer));
			this.elv = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			//
			//elv
			//
			this.elv.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.elv.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1,
			this.columnHeader2});
			this.elv.Dock = System.Windows.Forms.DockStyle.Fill;
			this.elv.FullRowSelect = true;
			this.elv.GridLines = true;
			this.elv.LargeImageList = this.imageList1;
			this.elv.Location = new System.Drawing.Point(0, 0);
			this.elv.MultiSelect = false;
			this.elv.Name = "elv";
			this.elv.Size = new System.Drawing.Size(780, 545);
			this.elv.SmallImageList = this.imageList1;
			this.elv.StateImageList = this.imageList1;
			this.elv.TabIndex = 6;
			this.elv.UseCompatibleStateImageBehavior = false;
			this.elv.View = System.Windows.Forms.View.Details;
			this.elv.DoubleClick += new System.EventHandler(this.elv_DoubleClick);
			//
			//columnHeader1
			//
			this.columnHeader1.Text = "Event Log Message";
			this.columnHeader1.Width = 100;
			//
			//columnHeader2
			//
			this.columnHeader2.Text = "Date";
			this.columnHeader2.Width = 120;
			//
			//imageList1
			//
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("jmp.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "CRFORU");
			this.imageList1.Images.SetKeyName(2, "");
			this.imageList1.Images.SetKeyName(3, "wrench_orange");
			this.imageList1.Images.SetKeyName(4, "delete");
			this.imageList1.Images.SetKeyName(5, "stop");
			this.imageList1.Images.SetKeyName(6, "stop");
			//
			//pictureBox1
			//
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.BackColor = System.Drawing.Color.White;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("jmq.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(766, 1);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 16);
			this.pictureBox1.TabIndex = 7;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
			//
			//label1
			//
			this.label1.BackColor = System.Drawing.Color.White;
			this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(780, 545);
			this.label1.TabIndex = 8;
			this.label1.Text = "Loading...";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.label1.Visible = false;
			//
			//ucEventLogViewer
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.elv);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "ucEventLogViewer";
			this.Size = new System.Drawing.Size(780, 545);
			this.Resize += new System.EventHandler(this.ucEventLogViewer_Resize);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
