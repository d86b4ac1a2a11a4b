/*
 * A two-part picker: the left combo lists ComboBoxItem entries copied into a key-sorted
 * dictionary, and the right combo holds names, giving a value of the form "entity.name". A change
 * in either combo goes through NotifyChanged, which raises DataChanged only when both combos have
 * a selection. SetValue, AddItem and RemoveItem set initValue while they rebind the left combo, so
 * the resulting index-change events are ignored, and then restore the previous selection. SetItems
 * must run before AddItem or RemoveItem, because entityDictionary is created there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.Helper;

public sealed class LinkedComboPanel : CrmEntityCommonControl
{
    #region Events

    /// <summary>
    /// Private, so subscribers attach through AddChangedHandler and RemoveChangedHandler;
    /// NotifyChanged raises it with this panel as the argument.
    /// </summary>
    private event ComboChangedHandler DataChanged;

    #endregion

    #region Fields

    private IContainer components;

    private Panel panelMessageEntity;

    private Panel panelMessageName;

    private ComboBox comboBoxMessageName;

    private ComboBox comboBoxMessageEntity;

    /// <summary>
    /// Set true by the constructor and cleared by NotifyChanged after it first raises DataChanged;
    /// GetEnabled reads it.
    /// </summary>
    private bool initialized = true;

    private SortedDictionary<string, ComboBoxItem> entityDictionary;

    private ComboBoxItem initEntity;
    /// <summary>
    /// True while the left data source is rebound, so the SelectedIndexChanged events this raises
    /// are dropped by OnFilterChanged and NotifyChanged.
    /// </summary>
    private bool initValue;
    #endregion

    #region Constructors

    public LinkedComboPanel()
    {
        InitializeComponent();
        SetEnabled(true);
        SetSelectedItem(null);
    }

    #endregion

    #region Delegate

    public delegate void ComboChangedHandler(Control control);

    #endregion

    #region Private Methods

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        panelMessageEntity = new Panel();
        comboBoxMessageEntity = new ComboBox();
        panelMessageName = new Panel();
        comboBoxMessageName = new ComboBox();
        panelMessageEntity.SuspendLayout();
        panelMessageName.SuspendLayout();
        SuspendLayout();

        panelMessageEntity.BackColor = Color.Transparent;
        panelMessageEntity.Controls.Add(comboBoxMessageEntity);
        panelMessageEntity.Dock = DockStyle.Left;
        panelMessageEntity.Location = new Point(0, 0);
        panelMessageEntity.Name = "panelMessageEntity";
        panelMessageEntity.Padding = new Padding(3);
        panelMessageEntity.Size = new Size(229, 28);
        panelMessageEntity.TabIndex = 0;

        comboBoxMessageEntity.Dock = DockStyle.Fill;
        comboBoxMessageEntity.FormattingEnabled = true;
        comboBoxMessageEntity.Location = new Point(3, 3);
        comboBoxMessageEntity.Name = "comboBoxMessageEntity";
        comboBoxMessageEntity.Size = new Size(223, 21);
        comboBoxMessageEntity.TabIndex = 0;
        comboBoxMessageEntity.SelectedIndexChanged += new EventHandler(OnFilterChanged);

        panelMessageName.BackColor = Color.Transparent;
        panelMessageName.Controls.Add(comboBoxMessageName);
        panelMessageName.Dock = DockStyle.Fill;
        panelMessageName.Location = new Point(229, 0);
        panelMessageName.Name = "panelMessageName";
        panelMessageName.Padding = new Padding(3);
        panelMessageName.Size = new Size(232, 28);
        panelMessageName.TabIndex = 1;

        comboBoxMessageName.Dock = DockStyle.Fill;
        comboBoxMessageName.FormattingEnabled = true;
        comboBoxMessageName.Location = new Point(3, 3);
        comboBoxMessageName.Name = "comboBoxMessageName";
        comboBoxMessageName.Size = new Size(226, 21);
        comboBoxMessageName.TabIndex = 1;
        comboBoxMessageName.SelectedIndexChanged += new EventHandler(OnDataChanged);

        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(panelMessageName);
        Controls.Add(panelMessageEntity);
        Name = "MessagePropertyControl";
        Size = new Size(461, 28);
        panelMessageEntity.ResumeLayout(false);
        panelMessageName.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion



    #region Event Handler

    private void OnFilterChanged(object sender, EventArgs e)
    {
        if (this.initValue)
        {
            return;
        }
        this.NotifyChanged();
        // NotifyChanged runs first, so handlers still see the previously stored item through
        // GetSelectedItem.
        this.SetSelectedItem((ComboBoxItem)this.comboBoxMessageEntity.SelectedItem);
    }

    private void OnDataChanged(object sender, EventArgs e)
    {
        this.NotifyChanged();
    }

    #endregion

    #region Public Methods

    public void AddChangedHandler(ComboChangedHandler eventHandler)
    {
        DataChanged += eventHandler;
    }

    public void RemoveChangedHandler(ComboChangedHandler eventHandler)
    {
        DataChanged -= eventHandler;
    }


    public SortedDictionary<string, ComboBoxItem> GetItems()
    {
        return entityDictionary;
    }
    public void SetItems(SortedDictionary<string, ComboBoxItem> entitySource)
    {
        if (entityDictionary == null)
        {
            entityDictionary = new SortedDictionary<string, ComboBoxItem>();
        }
        else
        {
            entityDictionary.Clear();
        }
        // Copies the entries rather than keeping the caller's dictionary, so later AddItem and
        // RemoveItem change only this copy; the left list then follows key order.
        foreach (KeyValuePair<string, ComboBoxItem> pair in entitySource)
        {
            entityDictionary.Add(pair.Key, pair.Value);
        }
        GetLeftComboBox().DataSource = new ArrayList(entityDictionary.Values);
    }

    public bool GetEnabled()
    {
        return initialized;
    }

    public void SetEnabled(bool init)
    {
        initialized = init;
    }

    public ComboBoxItem GetSelectedItem()
    {
        return initEntity;
    }

    public void SetSelectedItem(ComboBoxItem entity)
    {
        initEntity = entity;
    }

    public override object GetValue()
    {
        try
        {
            // A DataValue of "account" and a name of "Create" give "account.Create". With no left
            // selection, the cast yields null and the DataValue access throws, which is caught so
            // the method returns an empty string.
            return ((ComboBoxItem)comboBoxMessageEntity.SelectedItem).DataValue + "." + comboBoxMessageName.SelectedItem;
        }
        catch { }
        return string.Empty;
    }

    public override void SetValue(object value)
    {
        initValue = true;
        // Setting DataSource resets the selection, so it is captured first and reassigned
        // afterwards.
        ComboBoxItem cItem = (ComboBoxItem)comboBoxMessageEntity.SelectedItem;
        comboBoxMessageEntity.DataSource = value;
        comboBoxMessageEntity.SelectedItem = cItem;
        initValue = false;
    }

    public override void AddItem(string key, object value)
    {
        initValue = true;
        // A key that is already present leaves the list and selection unchanged.
        if (!entityDictionary.ContainsKey(key))
        {
            ComboBoxItem cItem = (ComboBoxItem)comboBoxMessageEntity.SelectedItem;
            entityDictionary.Add(key, (ComboBoxItem)value);
            comboBoxMessageEntity.DataSource = new ArrayList(entityDictionary.Values);
            comboBoxMessageEntity.SelectedItem = cItem;
        }
        initValue = false;
    }

    public override void RemoveItem(string key, object value)
    {
        initValue = true;
        if (entityDictionary.ContainsKey(key))
        {
            ComboBoxItem cItem = (ComboBoxItem)comboBoxMessageEntity.SelectedItem;
            entityDictionary.Remove(key);
            comboBoxMessageEntity.DataSource = new ArrayList(entityDictionary.Values);
            comboBoxMessageEntity.SelectedItem = cItem;
        }
        initValue = false;
    }

    public string GetSelectedValue()
    {
        if (comboBoxMessageEntity.SelectedItem != null)
        {
            return ((ComboBoxItem)comboBoxMessageEntity.SelectedItem).DataValue;
        }

        // Null means that nothing is selected in the left combo.
        return null;
    }

    public ComboBox GetLeftComboBox()
    {
        return comboBoxMessageEntity;
    }

    public ComboBox GetRightComboBox()
    {
        return comboBoxMessageName;
    }

    #endregion

    #region Notification

    public void NotifyChanged()
    {
        if (this.initValue)
        {
            return;
        }
        if ((this.comboBoxMessageEntity.SelectedItem != null) && (this.comboBoxMessageName.SelectedItem != null))
        {
            if (DataChanged != null)
            {
                DataChanged(this);
            }
            // After the first complete selection has been reported, GetEnabled returns false.
            this.SetEnabled(false);
        }
    }

    #endregion


}
