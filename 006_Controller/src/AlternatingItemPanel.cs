using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A panel control that stacks items with alternating back colors
/// </summary>
public sealed partial class AlternatingItemPanel : UserControl
{
    #region Events

    /// <summary>
    /// Delegate for adding list items dynamically
    /// </summary>
    /// <param name="item">Adds an informational list item</param>
    public delegate void ItemAddedHandler(PanelItem item);

    /// <summary>
    /// Multicast delegate; null while no handler is registered, which is why it is invoked with ?.
    /// </summary>
    private ItemAddedHandler _itemAdded;

    /// <summary>
    /// Registers a handler that gets fired when an item is listed.
    /// </summary>
    public void AddItemAddedHandler(ItemAddedHandler handler)
    {
        _itemAdded += handler;
    }

    /// <summary>
    /// Unregisters a handler that gets fired when an item is listed.
    /// </summary>
    public void RemoveItemAddedHandler(ItemAddedHandler handler)
    {
        _itemAdded -= handler;
    }
    #endregion

    #region Member Variables
    private readonly List<PanelItem> _mItems = new List<PanelItem>();
    private Color _mOddItemBackColor;
    private Color _mEvenItemBackColor;
    #endregion

    #region Constructors
    /// <summary>
    /// Even items are white and odd items Gainsboro until the setters change them; changing them
    /// later does not recolour items already added.
    /// </summary>
    public AlternatingItemPanel()
    {
        InitializeComponent();
        SetEvenItemColor(Color.White);
        SetOddItemColor(Color.Gainsboro);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets the listed items.
    /// </summary>
    public List<PanelItem> Items
    {
        get => _mItems;
    }

    /// <summary>
    /// Gets the back color for the even information list items.
    /// </summary>
    public Color GetEvenItemColor()
    {
        return _mEvenItemBackColor;
    }

    /// <summary>
    /// Sets the back color for the even information list items.
    /// </summary>
    public void SetEvenItemColor(Color value)
    {
        _mEvenItemBackColor = value;
    }

    /// <summary>
    /// Gets the back color for the odd list item
    /// </summary>
    public Color GetOddItemColor()
    {
        return _mOddItemBackColor;
    }

    /// <summary>
    /// Sets the back color for the odd list item
    /// </summary>
    public void SetOddItemColor(Color value)
    {
        _mOddItemBackColor = value;
    }

    #endregion

    #region Item handling
    /// <summary>
    /// Adds an item on top of the list and returns the number of items.
    /// </summary>
    public int AddItem(PanelItem item)
    {
        // Items are numbered from one, so the first item is odd. Example: after two adds the count
        // is 2 and the second item gets the even colour.
        _mItems.Add(item);
        // Handlers run before Dock and BackColor are set, so they see the item in its unstyled
        // state.
        _itemAdded?.Invoke(item);
        item.Dock = DockStyle.Top;
        if (_mItems.Count % 2 == 0)
        {
            item.BackColor = GetEvenItemColor();
        }
        else
        {
            item.BackColor = GetOddItemColor();
        }
        Controls.Add(item);
        // Child index 0 is docked last, so with Top docking the newest item appears at the top of
        // the panel.
        Controls.SetChildIndex(item, 0);
        return _mItems.Count;
    }

    /// <summary>
    /// Passes a value to every item but the sender.
    /// </summary>
    public void BroadcastToOthers(PanelItem sender, object value)
    {
        // These loops walk _mItems directly, so a receiver that adds or removes items during a
        // broadcast makes the enumeration throw.
        foreach (PanelItem other in _mItems)
        {
            if (other != sender)
            {
                other.ReceiveBroadcast(value);
            }
        }
    }

    /// <summary>
    /// Passes a named value to every item but the sender.
    /// </summary>
    public void BroadcastSetToOthers(PanelItem sender, string name, object value)
    {
        foreach (PanelItem other in _mItems)
        {
            if (other != sender)
            {
                other.ReceiveBroadcast(name, value);
            }
        }
    }

    /// <summary>
    /// Asks every item but the sender to clear a named value.
    /// </summary>
    public void BroadcastClearToOthers(PanelItem sender, string name, object value)
    {
        foreach (PanelItem other in _mItems)
        {
            if (other != sender)
            {
                other.ReceiveClear(name, value);
            }
        }
    }

    /// <summary>
    /// Removes an item from the list.
    /// </summary>
    public void RemoveItem(PanelItem item)
    {
        // Colours are not recomputed, so after a removal neighbouring items can end up with the
        // same colour.
        Controls.Remove(item);
        _mItems.Remove(item);
    }
    #endregion
}
