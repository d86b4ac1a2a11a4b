using ALVORIA.CrmDataProvider.Graphics;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.ListMenuControl.Designers; 

namespace ALVORIA.CrmDataProvider.ListMenuControl {
    [DefaultEvent("OnControlClicked")]
    [Designer(typeof(ListMenuItemDesigner))]
    public class ListMenuItem : UserControl, IMessageFilter, Interfaces.ISelectable, Interfaces.IClickable, Interfaces.IValidateable {
        public delegate void SelectedEvent( Interfaces.ISelectable control );
        public delegate void ClickEvent( Interfaces.IClickable control );
        public delegate bool ValidateEvent( Interfaces.IValidateable control );
        private SelectedEvent OnControlSelectedEvent;
        private ClickEvent OnControlClickedEvent;
        public event SelectedEvent OnControlSelected {
            add { OnControlSelectedEvent = (SelectedEvent)Delegate.Combine( OnControlSelectedEvent, value ); }
            remove { OnControlSelectedEvent = (SelectedEvent)Delegate.Remove( OnControlSelectedEvent, value ); }
        }
        public event ClickEvent OnControlClicked {
            add { OnControlClickedEvent = (ClickEvent)Delegate.Combine( OnControlClickedEvent, value ); }
            remove { OnControlClickedEvent = (ClickEvent)Delegate.Remove( OnControlClickedEvent, value ); }
        }

        private EventHandler OnImageAddedEvent;
        private EventHandler OnImageRemovedEvent;
        private ValidateEvent OnValidateControlEvent;
        public event EventHandler OnImageAdded {
            add { OnImageAddedEvent = (EventHandler)Delegate.Combine( OnImageAddedEvent, value ); }
            remove { OnImageAddedEvent = (EventHandler)Delegate.Remove( OnImageAddedEvent, value ); }
        }
        public event EventHandler OnImageRemoved {
            add { OnImageRemovedEvent = (EventHandler)Delegate.Combine( OnImageRemovedEvent, value ); }
            remove { OnImageRemovedEvent = (EventHandler)Delegate.Remove( OnImageRemovedEvent, value ); }
        }
        public event ValidateEvent OnValidateControl {
            add { OnValidateControlEvent = (ValidateEvent)Delegate.Combine( OnValidateControlEvent, value ); }
            remove { OnValidateControlEvent = (ValidateEvent)Delegate.Remove( OnValidateControlEvent, value ); }
        }

        [DllImport( "user32" )]
        private static extern IntPtr GetForegroundWindow();
        private static readonly bool user32 = Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// Header and icon are set after the base constructor, so the height is recalculated and
        /// the image events are raised with the control fully built.
        /// </summary>
        public ListMenuItem( string inHeaderText, Image inIcon )
            : this() {
            HeaderText = inHeaderText;
            Image = inIcon;
        }
        #region Custom Data

        private int headerHeight = 22;
        private int indentWidth = 16;
        private int indicatorIndent = 4;
        private object tag2 = null;
        private ToolTip toolTip = null;
        private string toolTipText = null;
        private bool toolTipShowing = false;
        private bool fullRowSelect = false;
        private Control topMostContainer = null;
        private bool selectEvent = false;
        private Image iconImage = null;
        private Image iconGrayscaleImage = null;
        private Image iconSelected = null;
        private Image iconHoover = null;
        private Color indicatorColor = Color.Transparent;
        private Color selectedColor = Color.Transparent;
        private Color originalBackColor = Color.Transparent;
        private Color foreColor = Color.Transparent;
        private Color? indicatorTextColor = null;
        private Color? selectedTextColor = null;
        private bool isHoover = false;
        private bool isSelected = false;
        private bool useFocusStyle = false;
        /// <summary>
        /// The 1000 ms timer is the delay between the cursor stopping over a cut-off item and the
        /// tooltip appearing.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Enabled = false, Interval = 1000 };
        private Point lastToolTipPoint = new Point( 0, 0 );
        #endregion
        #region Designer Data

        private System.ComponentModel.IContainer components = null;
        private Panel indicatorPanel;
        private PictureBox pictureBox;
        private Panel selectPanel;
        private Label headerLabel;
        private System.Windows.Forms.LinkLabel linkLabel;
        private Panel textPanel;
        private PictureBox HoverIcon;
        private PictureBox SelectedIcon;
        private Label detailLabel;
        #endregion
        #region Constructors and Destructors

        /// <summary>
        /// ListMenuItem base constructor.
        /// </summary>
        public ListMenuItem() {
            InitializeComponent();
            EnabledChanged += new EventHandler( ListMenuItem_EnabledChanged );
            // Height is recalculated before any text is set, so with empty labels it falls back to
            // the designer height: minHeight 34 - 2 = 32, then base height 32 + 2 = 34.
            RecalculateHeight();
            IndicatorColor = Color.FromArgb( 0xD5, 0xE1, 0xF2 );
            SelectedColor = Color.FromArgb( 0xA3, 0xBD, 0xE3 );
            FullRowSelect = true;
            // The filter is added here and never removed in Dispose, so the application keeps a
            // reference to the item after disposal; the IsDisposed check in PreFilterMessage makes
            // it ignore messages from then on.
            Application.AddMessageFilter( this );
            // The ForeColor setter also saves the colour that hover and selection restore to, so
            // it must run once here, after InitializeComponent.
            ForeColor = base.ForeColor; // Invoke ForeColor Property Set to set the correct label ForeColor
            if( !DesignMode ) {
                if( toolTip == null ) {
                    toolTip = new ToolTip();
                    toolTip.AutoPopDelay = 5000;
                    toolTip.InitialDelay = 1000;
                    toolTip.ReshowDelay = 500;
                }
                timer.Tick += new EventHandler( timer_Tick );
            }
        }

        protected override void Dispose( bool disposing ) {
            if( disposing && components != null )
                components.Dispose();
            base.Dispose( disposing );
        }
        #endregion 
        #region Custom Properties
        /// <summary>
        /// Extra Tag object.
        /// </summary>
        [DefaultValue( null )]
        public object Tag2 {
            get { return tag2; }
            set { tag2 = value; }
        }
        /// <summary>
        /// Extra Tag object.
        /// </summary>
        private object tag3 = null;
        [DefaultValue( null )]
        public object Tag3 {
            get { return tag3; }
            set { tag3 = value; }
        }
        /// <summary>
        /// Index of the state image the owner shows for this item (the License Manager sets it from the licence state).
        /// </summary>
        [DefaultValue( -1 )]
        public int ImageIndex { get; set; } = -1;
        #endregion
        #region Tooltip
        /// <summary>
        /// An explicit ToolTipText wins. Otherwise the tooltip is the header and details joined by
        /// a newline, or just the one that is set. With neither set it is empty or null.
        /// </summary>
        private string ToolTipTextGet() {
            if( !String.IsNullOrEmpty( toolTipText ) )
                return toolTipText;

            string text = HeaderText;
            if( !String.IsNullOrEmpty( DetailsText ) ) {
                if( !String.IsNullOrEmpty( text ) )
                    text += Environment.NewLine + DetailsText;
                else
                    text = DetailsText;
            }
            return text;
        }
        /// <summary>
        /// Specialized ToolTip for this control
        /// </summary>
        [DefaultValue( null )]
        public string ToolTipText {
            get { return ToolTipTextGet(); }
            set { toolTipText = value; }
        }
        /// <summary>
        /// Returns TRUE if one of the Labels is truncated.
        /// </summary>
        public bool IsShowingEllipsis {
            get {
                if( headerLabel.IsShowingEllipsis() )
                    return true;
                if( detailLabel.IsShowingEllipsis() )
                    return true;
                return false;
            }
        }

        private void ListMenuItem_EnabledChanged( object sender, EventArgs e ) {
            // The grey icon swap applies only when the grandparent is a ListMenuControl with
            // DisableIcons; other hosts keep the coloured icon when disabled.
            if( Parent != null && Parent.Parent != null && Parent.Parent is ListMenuControl && ( (ListMenuControl)Parent.Parent ).DisableIcons ) {
                if( !Enabled )
                    pictureBox.BackgroundImage = GrayscaleIcon();
                else
                    pictureBox.BackgroundImage = Image;
            }
        }
        /// <summary>
        /// Set Indentation for the Header.
        /// </summary>
        [DefaultValue( 0 )]
        public int HeaderIndent {
            get { return headerLabel.Padding.Left; }
            set { headerLabel.Padding = new Padding( value, headerLabel.Padding.Top, headerLabel.Padding.Right, headerLabel.Padding.Bottom ); }
        }
        /// <summary>
        /// Set Indentation for the Details.
        /// </summary>
        [DefaultValue( 10 )]
        public int DetailIndent {
            get { return detailLabel.Padding.Left; }
            set { detailLabel.Padding = new Padding( value, detailLabel.Padding.Top, detailLabel.Padding.Right, detailLabel.Padding.Bottom ); }
        }

        void timer_Tick( object sender, EventArgs e ) {
            if( DesignMode )
                return;
            timer.Enabled = false;
            // The tooltip is shown only when the cursor has not moved since the timer started and
            // no tooltip is showing. It is placed one cursor height below the pointer so the
            // cursor does not cover it.
            if( lastToolTipPoint == Cursor.Position && !toolTipShowing ) {
                toolTip.Show( ToolTipTextGet(), this, PointToClient( MousePosition ).X, PointToClient( MousePosition ).Y + Cursor.Size.Height );
                toolTipShowing = true;
            }
        }
        #endregion
        public Control TopMostContainer {
            get {
                // The top container is found once and cached. If the item is reparented later, the
                // cached value is not updated.
                if( topMostContainer == null ) {
                    Control control = Parent;
                    while( control != null && control.Parent != null )
                        control = control.Parent;
                    topMostContainer = control;
                }
                return topMostContainer;
            }
        }
        #region PreFilterMessage

        /// <summary>
        /// This is called for every message the application dispatches once the constructor
        /// registers the item. The early returns keep designer, hidden and disposed items from
        /// reacting.
        /// </summary>
        public bool PreFilterMessage( ref Message m ) {
            if( LicenseManager.UsageMode == LicenseUsageMode.Designtime )
                return false;
            if( DesignMode )
                return false;
            if( !Visible )
                return false;
            if( IsDisposed )
                return false;
            Point MouseLocation = Cursor.Position;
            try {
                Rectangle clientRect = ClientRectangle;
                // The hit test uses the cursor position at filter time, not the message's own
                // coordinates, so every message routed through the application's loop while the
                // cursor is over this item counts, whichever window it targets.
                if( clientRect.Contains( PointToClient( MousePosition ) ) ) {
                    // When the item sits in a form that is not the foreground window, hover,
                    // tooltip and selection are all skipped, so a background window does not react
                    // to the mouse passing over it. Without user32 (Mono off Windows) there is
                    // no foreground window to ask, so the check is skipped there.
                    if( TopMostContainer is Form && user32 && ( (Form)TopMostContainer ).Handle != GetForegroundWindow() )
                        return false;
                    // The tooltip timer restarts on every cursor move, so the tooltip appears only
                    // after the cursor has rested for the timer interval of 1000 ms, and only
                    // while a label is cut off.
                    if( IsShowingEllipsis && lastToolTipPoint != Cursor.Position && !DesignMode ) {
                        toolTip.Hide( this );
                        toolTipShowing = false;
                        timer.Stop();
                        timer.Start();
                        lastToolTipPoint = Cursor.Position;
                    }
                    // By default selection happens on button down; a parent ListMenuControl with
                    // SelectOnMouseUp moves it to button up. Any other parent keeps button down.
                    int MessageSelect = (int)Msgs.WM_LBUTTONDOWN;
                    if( Parent != null )
                        if( Parent.Parent != null && Parent.Parent is ListMenuControl ) {
                            if( ( (ListMenuControl)Parent.Parent ).SelectOnMouseUp )
                                MessageSelect = (int)Msgs.WM_LBUTTONUP;
                            else
                                selectEvent = true;
                        }
                    // Elsewhere selection is armed only by a button-down over this item, so a
                    // press that starts outside and is released inside neither selects nor clicks.
                    if( !selectEvent )
                        selectEvent = m.Msg == (int)Msgs.WM_LBUTTONDOWN;
                    // Hoover Effect
                    SetHoover( true );
                    // The mouseDown or mouseUp message, and the event is enabled
                    if( m.Msg == MessageSelect && selectEvent ) {
                        try {
                            if( OnValidateControlEvent != null )
                                if( !OnValidateControlEvent( this ) )
                                    return false;
                        } catch {}
                        if( !IsSelected )
                            IsSelected = true;
                        // In button-down mode the message is returned here, so the same pass never
                        // raises the click; the click waits for the later button-up.
                        if( MessageSelect != (int)Msgs.WM_LBUTTONUP )
                            return false; // Fallthrough in ListMenuControl To Set Focus
                    }
                    // The event is done, and the mouseUp message
                    if( m.Msg == (int)Msgs.WM_LBUTTONUP && IsSelected && selectEvent ) {
                        selectEvent = false;
                        if( OnControlClickedEvent != null ) {
                            // Over a visible link the release opens LinkTarget instead of raising
                            // OnControlClicked, and no base click is raised. Without an
                            // OnControlClicked handler the link is not opened here either.
                            if( !linkLabel.Visible ) {
                                Invoke( OnControlClickedEvent, this );
                                base.OnClick( new EventArgs() );
                            } else {
                                Rectangle rec = linkLabel.ClientRectangle;
                                if( !rec.Contains( linkLabel.PointToClient( MouseLocation ) ) ) {
                                    Invoke( OnControlClickedEvent, this );
                                    base.OnClick( new EventArgs() );
                                } else
                                    linkLabel_LinkClicked( LinkLabel, null );
                            }
                        }
                        // Every path returns false, so the filter only watches messages and never
                        // consumes them; the target control still gets each mouse message.
                        return false;
                    }
                    // Mouse-button unpressed
                    if( m.Msg == (int)Msgs.WM_LBUTTONUP )
                        selectEvent = false;
                } else {
                    // Leaving the item cancels a pending tooltip and clears hover. The cursor
                    // position used is global, so this also runs while another window covers the
                    // item.
                    timer.Stop();
                    SetHoover( false );
                }
            } catch {}
            return false;
        }
        #endregion
        public override Color BackColor {
            get { return base.BackColor; }
            set {
                base.BackColor = value;
                // Hover and selection write base.BackColor directly, so only colours set through
                // this property become the colour restored afterwards.
                originalBackColor = value;
            }
        }
        public override Color ForeColor {
            get {
                return base.ForeColor;
            }
            set {
                base.ForeColor = value;
                ForeColorStored(value);
            }
        }
        protected override void OnPaint( PaintEventArgs e ) {
            // Add or Remove Padding for vertical align if the the both label are displayed
            if( IsShowingEllipsis ) {
                if( String.IsNullOrEmpty( detailLabel.Text ) ) {
                    headerLabel.Padding = new Padding( 0, 6, 0, 0 );
                    headerLabel.Height = Height - 2;
                }
            } else
            if( String.IsNullOrEmpty( detailLabel.Text ) )
                headerLabel.Padding = new Padding( 0, 0, 0, 0 );
            base.OnPaint( e );
            if( IsHoover )
                if( IsSelected ) {
                    // The frame and the diagonal are drawn only while the item is hovered and
                    // selected at the same time.
                    Pen pen = new Pen( new SolidBrush( SelectedColor ) );
                    e.Graphics.DrawRectangle( pen, 0, 0, Width - 1, Height - 1 );
                    e.Graphics.DrawLine( pen, 0, 0, Width - 2, Height - 1 );
                }
            if( useFocusStyle ) {
                // The dotted focus frame follows Enter and Leave, and covers the full client size.
                Rectangle rec = new Rectangle( 0, 0, Width, Height );
                ControlPaint.DrawBorder( e.Graphics, rec, Color.Black, ButtonBorderStyle.Dotted );
            }
        }

        /// <summary>
        /// Transparent means no foreground colour is stored, so the current foreground is returned.
        /// </summary>
        private Color ForeColorGet() {
            if( foreColor == Color.Transparent )
                return ForeColor;
            return foreColor;
        }
        private void ForeColorStored( Color inValue ) {
            foreColor = inValue;
        }
        /// <summary>
        /// Get/Set the Header Alignment.
        /// </summary>
        public ContentAlignment HeaderAlignment {
            get { return headerLabel.TextAlign; }
            set { headerLabel.TextAlign = value; }
        }
        /// <summary>
        /// Get/Set the Header Font.
        /// </summary>
        public Font HeaderFont {
            get { return headerLabel.Font; }
            set { headerLabel.Font = value; }
        }
        /// <summary>
        /// Get/Set the Details Font.
        /// </summary>
        public Font DetailsFont {
            get { return detailLabel.Font; }
            set { detailLabel.Font = value; }
        }
        /// <summary>
        /// Get/Set the Details Alignment.
        /// </summary>
        public ContentAlignment DetailsAlignment {
            get { return detailLabel.TextAlign; }
            set { detailLabel.TextAlign = value; }
        }
        #region Icon
        private Image GrayscaleIcon() {
            if( iconImage == null )
                return null;
            if( iconGrayscaleImage == null )
                iconGrayscaleImage = ImageHelper.WeightedGrayscale( iconImage );
            return iconGrayscaleImage;
        }

        /// <summary>
        /// Get/Set Icon Image.
        /// </summary>
        [DefaultValue( null )]
        public Image Image {
            // A disabled item reports the greyscale copy, not the image that was set, so a
            // read-back may differ from what was assigned.
            get { return Enabled ? iconImage : GrayscaleIcon(); }
            set {
                // The reference comparison keeps a re-assignment of the same image from resetting
                // the grey cache or raising the added or removed events again.
                if( iconImage != value ) {
                    iconImage = value;
                    // The grey copy is built lazily from the current icon, so it is cleared
                    // whenever the icon changes.
                    iconGrayscaleImage = null;
                    pictureBox.BackgroundImage = value;
                    pictureBox.Visible = value != null;
                    if( value != null ) {
                        if( OnImageAddedEvent != null )
                            OnImageAddedEvent( this, null );
                    } else
                        if( OnImageRemovedEvent != null )
                            OnImageRemovedEvent( this, null );
                }
            }
        }
        /// <summary>
        /// Get/Set Image to display when hoovered.
        /// </summary>
        [DefaultValue( null )]
        public Image ImageHoover {
            get { return iconHoover; }
            set { iconHoover = value; }
        }
        /// <summary>
        /// Get/Set Image to display when selected.
        /// </summary>
        [DefaultValue( null )]
        public Image ImageSelected {
            get { return iconSelected; }
            set { iconSelected = value; }
        }
        /// <summary>
        /// Is Icon.
        /// </summary>
        public bool HasImage {
            get { return pictureBox.BackgroundImage != null; }
        }
        /// <summary>
        /// Set Icon Visable.
        /// </summary>
        [DefaultValue( false )]
        public bool ShowImagePanel {
            get { return pictureBox.Visible; }
            set { pictureBox.Visible = value; }
        }
        /// <summary>
        /// Get/Set Indicator Image.
        /// This image is displayed in a special left border when hoover
        /// </summary>
        [DefaultValue( null )]
        public Image IndicatorImage {
            get { return HoverIcon.Image; }
            set {
                if( value != null ) {
                    // The panel's current width is saved before widening to the image so that
                    // clearing the image restores it. Setting a second image without clearing the
                    // first saves the widened width instead.
                    indicatorIndent = indicatorPanel.Width;
                    indicatorPanel.Width = value.Width;
                } else
                    indicatorPanel.Width = indicatorIndent;
                HoverIcon.Image = value;
            }
        }
        /// <summary>
        /// Get/Set Selected Image.
        /// This image is displayed when selected
        /// </summary>
        [DefaultValue( null )]
        public Image SelectedImage {
            get { return SelectedIcon.Image; }
            set {
                if( value != null ) {
                    // The width saved here is the indicator panel's, but SelectedIcon is the
                    // control it is restored to when the image is cleared.
                    indentWidth = indicatorPanel.Width;
                    SelectedIcon.Width = value.Width;
                } else
                    SelectedIcon.Width = indentWidth;
                SelectedIcon.Image = value;
            }
        }
        /// <summary>
        /// Get/Set Indicator Color.
        /// This Color is displayed in a special left border when hoover
        /// </summary>
        public Color IndicatorColor {
            get { return indicatorColor; }
            set { indicatorColor = value; }
        }
        /// <summary>
        /// Get/Set Selected Color.
        /// This Color is displayed when selected
        /// </summary>
        public Color SelectedColor {
            get { return selectedColor; }
            set { selectedColor = value; }
        }
        /// <summary>
        /// Get/Set Indicator Text Color.
        /// This Color is used for the text when hoover
        /// </summary>
        public Color IndicatorTextColor {
            get {
                return indicatorTextColor == null ? ForeColor : (Color)indicatorTextColor;
            }
            set { indicatorTextColor = value; }
        }
        /// <summary>
        /// Get/Set Selected Text Color.
        /// This Color is used for the text when selected
        /// </summary>
        public Color SelectedTextColor {
            get {
                return selectedTextColor == null ? ForeColor : (Color)selectedTextColor;
            }
            set { selectedTextColor = value; }
        }
        #endregion Icon
        #region Link
        /// <summary>
        /// Get/Set LinkLabel Text.
        /// This property overwrites the ToolTip if set, and indentifies the item as a hyperlink within a form
        /// Setting this value changes the cursor to a hand and if clicked the application tries to launch the appropriate program to open the data
        /// </summary>
        [DefaultValue( null )]
        public string LinkTarget {
            get { return (string)linkLabel.Tag; }
            set {
                if( (string)linkLabel.Tag != value ) {
                    linkLabel.Tag = value;
                    // The link shows only when both its text and its target are set, so the order
                    // in which LinkLabel and LinkTarget are assigned does not matter.
                    linkLabel.Visible = !String.IsNullOrEmpty(linkLabel.Text) && !String.IsNullOrEmpty(LinkTarget);
                    RecalculateHeight();
                }
            }
        }
        /// <summary>
        /// Get/Set LinkLabel Text.
        /// </summary>
        [DefaultValue( "" )]
        public string LinkLabel {
            get { return linkLabel.Text;}
            set {
                if( linkLabel.Text != value ) {
                    linkLabel.Text = value;
                    linkLabel.Visible = !String.IsNullOrEmpty( linkLabel.Text ) && !String.IsNullOrEmpty( LinkTarget );
                    RecalculateHeight();
                }
            }
        }
        #endregion  Link
        /// <summary>
        /// Get/Set Header string.
        /// </summary>
        public string HeaderText {
            // The header label is hidden while empty, so a header-less item gives its space to the
            // details.
            get { return headerLabel.Text; }
            set {
                if( headerLabel.Text != value ) {
                    headerLabel.Text = value;
                    headerLabel.Visible = !String.IsNullOrEmpty( headerLabel.Text );
                    RecalculateHeight();
                }
            }
        }
        /// <summary>
        /// Get/Set Details string.
        /// </summary>
        public string DetailsText {
            get { return detailLabel.Text; }
            set {
                if( detailLabel.Text != value ) {
                    detailLabel.Text = value;
                    detailLabel.Visible = !String.IsNullOrEmpty( detailLabel.Text );
                    RecalculateHeight();
                }
            }
        }
        /// <summary>
        /// Get/Set Height.
        /// </summary>
        public new int Height {
            get { return base.Height; }
            set {
                base.Height = value;
                RecalculateHeight();
            }
        }
        /// <summary>
        /// Height rule: header 22 px when it has text, plus link height when the link has text and
        /// a target, plus the measured detail text and its padding plus 3. The result is at least
        /// the current height minus 2, then 2 is added back for the 1 px padding above and below.
        /// </summary>
        private void RecalculateHeight() {
            int height = 0;
            bool single = true;
            if( !String.IsNullOrEmpty(headerLabel.Text) ) {
                height += headerHeight;
            }
            if( !String.IsNullOrEmpty( linkLabel.Text ) && linkLabel.Tag != null ) {
                single = false;
                height += linkLabel.Height;
            }
            if( !String.IsNullOrEmpty( detailLabel.Text ) ) {
                single = false;
                // A 1x1 bitmap gives a Graphics to measure text before the control has a handle or
                // is shown.
                using( Bitmap bm = new Bitmap( 1, 1 ) ) {
                    using( System.Drawing.Graphics g = System.Drawing.Graphics.FromImage( bm ) ) {
                        // Determine how much space we need for the DetailsText without pushing out of the container
                        Int32 textWidth = detailLabel.Width;
                        if( Parent != null )
                            textWidth = Parent.Width - indicatorPanel.Width - pictureBox.Width - 16;
                        SizeF textSize = g.MeasureString( detailLabel.Text, detailLabel.Font, textWidth );
                        height += ( (int)textSize.Height + detailLabel.Padding.Top + detailLabel.Padding.Bottom + 3 ); // 3 is just a dummy
                    }
                }
            }
            {
                // The height can grow but never shrink below the current height, since minHeight
                // comes from Height. For example, a 34 px item stays 34 px after its detail text
                // is cleared.
                int minHeight = Height - 2;
                if( height < minHeight )
                    height = minHeight;
                base.Height = height + 2;
                // A header-only item lets the header fill the whole height, so it is centred
                // vertically; with detail text or a link the header keeps its 22 px band.
                if( single )
                    headerLabel.Height = height;
                else
                    headerLabel.Height = headerHeight;
            }
        }
        /// <summary>
        /// Set if the item should use the FullRowSelect colors for a more Windows like layout.
        /// </summary>
        public bool FullRowSelect {
            get { return fullRowSelect; }
            set {
                fullRowSelect = value;
                selectPanel.Visible = !fullRowSelect;
            }
        }
        /// <summary>
        /// Get TRUE if the mouse hoovers the control.
        /// </summary>
        public bool IsHoover {
            get { return isHoover; }
        }
        /// <summary>
        /// Hover colours are applied on top of selection. Leaving hover restores the selected
        /// colours if selected, otherwise the stored foreground and original background.
        /// </summary>
        private void SetHoover( bool inHover ) {
            if( isHoover != inHover ) {
                isHoover = inHover;
                if( isHoover ) {
                    if( IndicatorImage != null )
                        HoverIcon.Visible = true;
                    else
                        indicatorPanel.BackColor = IndicatorColor;
                    // base.ForeColor is written directly so the colour saved by the ForeColor
                    // override stays the user's chosen colour and hover does not overwrite it.
                    base.ForeColor = IndicatorTextColor;
                    if( FullRowSelect )
                        base.BackColor = IndicatorColor;
                    // The hover icon replaces the normal icon only when the item is not selected,
                    // so the selected icon keeps priority.
                    if( !IsSelected && ImageHoover != null )
                        pictureBox.BackgroundImage = ImageHoover;
                } else {
                    if( IndicatorImage != null )
                        HoverIcon.Visible = false;
                    else
                        indicatorPanel.BackColor = Color.Transparent;
                    if( IsSelected )
                        base.ForeColor = SelectedTextColor;
                    else
                        base.ForeColor = ForeColorGet();
                    if( FullRowSelect ) {
                        if( IsSelected )
                            base.BackColor = SelectedColor;
                        else
                            base.BackColor = originalBackColor;
                    }
                    if( !IsSelected )
                        pictureBox.BackgroundImage = Image;
                }
            }
        }

        /// <summary>
        /// Get/Set if the control is Selected.
        /// </summary>
        [DefaultValue( false )]
        public bool IsSelected {
            get { return isSelected; }
            set {
                if( isSelected != value ) {
                    isSelected = value;
                    if( isSelected ) {
                        // Selection handlers run before the selection colours are applied, so a
                        // handler reading colours still sees the old state.
                        if( OnControlSelectedEvent != null )
                            OnControlSelectedEvent( this );
                        if( SelectedImage != null )
                            SelectedIcon.Visible = true;
                        else {
                            selectPanel.BackColor = SelectedColor;
                            if( FullRowSelect )
                                indicatorPanel.BackColor = SelectedColor;
                        }
                        base.ForeColor = SelectedTextColor;
                        if( FullRowSelect )
                            base.BackColor = SelectedColor;
                        if( ImageSelected != null )
                            pictureBox.BackgroundImage = ImageSelected;
                    } else {
                        if( SelectedImage != null )
                            SelectedIcon.Visible = false;
                        else
                            selectPanel.BackColor = Color.Transparent;
                        if( IsHoover )
                            base.ForeColor = IndicatorTextColor;
                        else
                            base.ForeColor = ForeColorGet();
                        if( FullRowSelect ) {
                            if( IsHoover ) {
                                base.BackColor = IndicatorColor;
                                indicatorPanel.BackColor = IndicatorColor;
                            } else {
                                base.BackColor = originalBackColor;
                                indicatorPanel.BackColor = Color.Transparent;
                            }
                        }
                        // Deselection always puts back the normal or grey icon, even while the
                        // cursor is over the item, so the hover icon returns only on the next
                        // hover entry.
                        pictureBox.BackgroundImage = Image;
                    }
                }
            }
        }
        /// <summary>
        /// Called by the object within this class that indicates that LinkLabel has been clicked on.  Opens the program that is used to process the file type
        /// that LinkLabel points to
        /// </summary>
        /// <param name="sender">Object that invoked this method</param>
        /// <param name="e">LinkLabel information</param>
        private void linkLabel_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e ) {
            try {
                // LinkTarget is passed to the shell, which opens it with the program registered
                // for its file type or scheme. On failure the target and the error are shown in a
                // message box.
                System.Diagnostics.Process.Start( LinkTarget );
            } catch( Exception ept1 ) {
                MessageBox.Show( "Cannot find a program to open " + LinkTarget + Environment.NewLine + ept1.Message );
            }
        }
        /// <summary>
        /// Disables the Use Compatible Text Rendering Engine property for the passed in label.  This function needs to be called only
        /// when the Graphics component is displayed in a Panel.
        /// </summary>
        /// <param name="sender">Object that called the method</param>
        /// <param name="e">Arguments</param>
        private void labelPaint( object sender, PaintEventArgs e ) {
            // The private rendering field is reset on every paint of the header and detail label.
            // If the field name does not exist, GetField returns null and nothing changes.
            Label label = (Label)sender;
            // Need to use reflection to access the field held by the Label directly.
            FieldInfo dataInfo = typeof( Label ).GetField( "useCompatibleTextRendering", BindingFlags.Instance | BindingFlags.NonPublic );
            if( dataInfo != null )
                dataInfo.SetValue( label, false );
        }
        private void OnEnter( object sender, EventArgs e ) {
            useFocusStyle = true;
            Invalidate();
        }
        private void OnLeave( object sender, EventArgs e ) {
            useFocusStyle = false;
            Invalidate();
        }
        /// <summary>
        /// Selects and clicks the item when Return is pressed.
        /// </summary>
        /// <param name="sender">Object that called the method</param>
        /// <param name="e">Event Arguments</param>
        private void ListMenuItem_KeyDown( object sender, KeyEventArgs e ) {
            // Only a plain Return selects and clicks. An item that is already selected ignores
            // Return, so pressing it again raises no second click.
            if( !( e.Alt | e.Shift | e.Control ) )
                if( e.KeyData == Keys.Return )
                    if( !IsSelected ) {
                        IsSelected = true;
                        if( OnControlClickedEvent != null ) {
                            // Invoke marshals the handlers onto this control's UI thread. It needs
                            // a created handle and waits until the handlers return.
                            Invoke( OnControlClickedEvent, this );
                            base.OnClick( new EventArgs() );
                        }
                    }
        }
        #region Component Designer generated code

        private void InitializeComponent() {
            indicatorPanel = new Panel();
            SelectedIcon = new PictureBox();
            selectPanel = new Panel();
            HoverIcon = new PictureBox();
            pictureBox = new PictureBox();
            headerLabel = new Label();
            linkLabel = new System.Windows.Forms.LinkLabel();
            textPanel = new Panel();
            detailLabel = new Label();
            indicatorPanel.SuspendLayout();
            ( (ISupportInitialize)SelectedIcon ).BeginInit();
            selectPanel.SuspendLayout();
            ( (ISupportInitialize)HoverIcon ).BeginInit();
            ( (ISupportInitialize)pictureBox ).BeginInit();
            textPanel.SuspendLayout();
            SuspendLayout();
            // 
            // indicatorPanel
            // 
            indicatorPanel.BackColor = Color.Transparent;
            indicatorPanel.Controls.Add( SelectedIcon );
            indicatorPanel.Dock = DockStyle.Left;
            indicatorPanel.Location = new Point( 1, 1 );
            indicatorPanel.Name = nameof( indicatorPanel );
            indicatorPanel.Size = new Size( 4, 32 );
            indicatorPanel.TabIndex = 0;
            // 
            // SelectedIcon
            // 
            SelectedIcon.BackColor = Color.Transparent;
            SelectedIcon.Dock = DockStyle.Fill;
            SelectedIcon.Location = new Point( 0, 0 );
            SelectedIcon.Name = nameof( SelectedIcon );
            SelectedIcon.Size = new Size( 4, 32 );
            SelectedIcon.TabIndex = 1;
            SelectedIcon.TabStop = false;
            SelectedIcon.Visible = false;
            // 
            // selectPanel
            // 
            selectPanel.BackColor = Color.Transparent;
            selectPanel.Controls.Add( HoverIcon );
            selectPanel.Dock = DockStyle.Right;
            selectPanel.Location = new Point( 449, 1 );
            selectPanel.Name = nameof( selectPanel );
            selectPanel.Size = new Size( 16, 32 );
            selectPanel.TabIndex = 1;
            // 
            // HoverIcon
            // 
            HoverIcon.BackColor = Color.Transparent;
            HoverIcon.Dock = DockStyle.Fill;
            HoverIcon.Location = new Point( 0, 0 );
            HoverIcon.Name = nameof( HoverIcon );
            HoverIcon.Size = new Size( 16, 32 );
            HoverIcon.TabIndex = 0;
            HoverIcon.TabStop = false;
            HoverIcon.Visible = false;
            // 
            // pictureBox
            // 
            pictureBox.BackgroundImageLayout = ImageLayout.Center;
            pictureBox.Dock = DockStyle.Left;
            pictureBox.Location = new Point( 5, 1 );
            pictureBox.Name = nameof( pictureBox );
            pictureBox.Size = new Size( 32, 32 );
            pictureBox.TabIndex = 1;
            pictureBox.TabStop = false;
            pictureBox.Visible = false;
            // 
            // headerLabel
            // 
            headerLabel.AutoEllipsis = true;
            headerLabel.Dock = DockStyle.Top;
            headerLabel.Font = new Font( DefaultFont.FontFamily, 11.25F );
            headerLabel.Location = new Point( 0, 0 );
            headerLabel.Name = nameof( headerLabel );
            headerLabel.Size = new Size( 412, 22 );
            headerLabel.TabIndex = 0;
            headerLabel.TextAlign = ContentAlignment.MiddleLeft;
            headerLabel.Visible = false;
            headerLabel.Paint += new PaintEventHandler( labelPaint );
            // 
            // linkLabel
            // 
            linkLabel.AutoEllipsis = true;
            linkLabel.Dock = DockStyle.Bottom;
            linkLabel.Font = new Font( DefaultFont.FontFamily, 9F, FontStyle.Regular, GraphicsUnit.Point, ( (byte)( 0 ) ) );
            linkLabel.Location = new Point( 0, 14 );
            linkLabel.Name = nameof( linkLabel );
            linkLabel.Size = new Size( 412, 18 );
            linkLabel.TabIndex = 2;
            linkLabel.TextAlign = ContentAlignment.MiddleLeft;
            linkLabel.Visible = false;
            linkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler( linkLabel_LinkClicked );
            // 
            // textPanel
            // 
            textPanel.Controls.Add( detailLabel );
            textPanel.Controls.Add( linkLabel );
            textPanel.Controls.Add( headerLabel );
            textPanel.Dock = DockStyle.Fill;
            textPanel.Location = new Point( 37, 1 );
            textPanel.Name = nameof( textPanel );
            textPanel.Size = new Size( 412, 32 );
            textPanel.TabIndex = 2;
            // 
            // detailLabel
            // 
            detailLabel.Dock = DockStyle.Fill;
            detailLabel.Font = new Font( DefaultFont.FontFamily, 9.75F, FontStyle.Regular, GraphicsUnit.Point, ( (byte)( 0 ) ) );
            detailLabel.Location = new Point( 0, 22 );
            detailLabel.Name = nameof( detailLabel );
            detailLabel.Padding = new Padding( 10, 0, 0, 0 );
            detailLabel.Size = new Size( 412, 0 );
            detailLabel.TabIndex = 3;
            detailLabel.Visible = false;
            detailLabel.Paint += new PaintEventHandler( labelPaint );
            // 
            // ListMenuItem
            // 
            AutoScaleDimensions = new SizeF( 6F, 13F );
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add( textPanel );
            Controls.Add( pictureBox );
            Controls.Add( indicatorPanel );
            Controls.Add( selectPanel );
            Name = nameof( ListMenuItem );
            Padding = new Padding( 1 );
            Size = new Size( 466, 34 );
            Enter += new EventHandler( OnEnter );
            KeyDown += new KeyEventHandler( ListMenuItem_KeyDown );
            Leave += new EventHandler( OnLeave );
            indicatorPanel.ResumeLayout( false );
            ( (ISupportInitialize)SelectedIcon ).EndInit();
            selectPanel.ResumeLayout( false );
            ( (ISupportInitialize)HoverIcon ).EndInit();
            ( (ISupportInitialize)pictureBox ).EndInit();
            textPanel.ResumeLayout( false );
            ResumeLayout( false );
        }
        #endregion
    }
}
