using System;
using System.Windows.Forms;

/// <summary>
/// Watches a control's window for vertical scroll messages and reports them as ScrollEventArgs,
/// for controls such as ListView that raise no scroll event of their own.
/// </summary>
internal class ScrollWatcher : NativeWindow
{
    public delegate void ScrollHandler(object sender, ScrollEventArgs e);

    private const int WM_VSCROLL = 0x115;
    private readonly Control control;
    private ScrollHandler handler;

    public ScrollWatcher(Control inControl)
    {
        control = inControl;
        if (control.IsHandleCreated)
            AssignHandle(control.Handle);
        control.HandleCreated += (s, e) => AssignHandle(control.Handle);
        control.HandleDestroyed += (s, e) => ReleaseHandle();
    }

    /// <summary>
    /// Adds a listener of the scroll events.
    /// </summary>
    public void AddScrollHandler(ScrollHandler inHandler)
    {
        handler += inHandler;
    }

    protected override void WndProc(ref Message m)
    {
        base.WndProc(ref m);
        if (handler == null)
            return;
        // The low word of a WM_VSCROLL wParam is the SB_ code, whose values ScrollEventType shares.
        if (m.Msg == WM_VSCROLL)
            handler(control, new ScrollEventArgs((ScrollEventType)(m.WParam.ToInt64() & 0xFFFF), 0, ScrollOrientation.VerticalScroll));
    }
}
