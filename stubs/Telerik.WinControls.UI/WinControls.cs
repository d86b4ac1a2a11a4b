// Stand-in for Telerik WinControls (RadPageView, RadPageViewPage, RadGroupBox, Office2010SilverTheme),
// which is not served on NuGet. Plain WinForms controls with only the members the 007 screens call;
// themes draw nothing.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public enum HeaderAlignment { Left, Center, Right }

    /// <summary>Pages shown as tabs; the selected page is the selected tab.</summary>
    public class RadPageView : TabControl, ISupportInitialize
    {
        public event EventHandler SelectedPageChanged;

        public RadPageViewPage SelectedPage
        {
            get { return SelectedTab as RadPageViewPage; }
            set { SelectedTab = value; }
        }

        public bool ShowItemCloseButton { get; set; }
        public string ThemeName { get; set; }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            SelectedPageChanged?.Invoke(this, e);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadPageViewPage : TabPage
    {
        public SizeF ItemSize { get; set; }
    }

    /// <summary>A group box whose header text is its caption.</summary>
    public class RadGroupBox : GroupBox, ISupportInitialize
    {
        public string HeaderText { get { return Text; } set { Text = value; } }
        public HeaderAlignment HeaderAlignment { get; set; }
        public Padding HeaderMargin { get; set; }
        public int HeaderImageIndex { get; set; }
        public int FooterImageIndex { get; set; }
        public ContentAlignment FooterTextAlignment { get; set; }
        public string ThemeName { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace Telerik.WinControls.Themes
{
    /// <summary>Theme component: holds its settings, changes no drawing.</summary>
    public class Office2010SilverTheme : Component
    {
        public bool AllowTransparency { get; set; }
        public int LightnessBalance { get; set; }
        public int ThemeElementsOpacity { get; set; }
    }
}
