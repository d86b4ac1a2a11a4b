/*
 * Lets the user pick entities from a metadata collection and returns their logical names. Entities
 * with a non-empty localized label fill a combo box of available items. Choosing one with the
 * button or Enter moves it into a grid of selected items, while clicking a row's image cell or
 * pressing Delete moves it back. Two binding lists hold that split, and items move between them,
 * with each add rebuilding the receiving list sorted by display name before the combo box and grid
 * are rebound. Logical names assigned before any metadata exists are held and applied once a
 * collection is set.
 */
using ALVORIA.CrmDataProvider.MetaData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.UserControls
{
    public partial class ucMetaDataList : UserControl
    {
        protected MetaDataCollection _metaDataCollection;
        /// <summary>
        /// Items move between these two lists, and both fields are replaced by new sorted instances
        /// on adds, so the combo box and grid must be rebound after each change to show the current
        /// instances.
        /// </summary>
        protected BindingList<DataListItem> _availableEntities = new BindingList<DataListItem>();
        protected BindingList<DataListItem> _selectedEntities = new BindingList<DataListItem>();
        protected Control _dataContainerControl;
        /// <summary>
        /// Holds logical names assigned through SelectedItems while no MetaDataCollection is set;
        /// SetMetaDataCollection applies them to the new lists.
        /// </summary>
        protected List<string> _unavailableSelectedEntities = new List<string>();

        public ucMetaDataList()
        {
            InitializeComponent();
            // Reading the property builds the grid, configures it and places it in the layout's
            // second row; the returned value is not needed.
            var c = DataContainerControl;
        }

        public MetaDataCollection MetaDataCollection
        {
            get { return _metaDataCollection; }
            set { SetMetaDataCollection(value); }
        }

        /// <summary>
        /// The getter returns logical names in grid order, which is display-name order after any
        /// add; assigning null is ignored.
        /// </summary>
        public List<string> SelectedItems
        {
            get
            {
                return GetSelectedEntities();
            }
            set
            {
                SetSelectedEntities(value);
            }
        }

        /// <summary>
        /// Keeps collection order and drops entities rejected by IsValidEntity; a null collection
        /// yields an empty list. A label shared by several entities gets the logical name appended,
        /// e.g. two "Account" entities with logical names account and new_account show as "Account
        /// (account)" and "Account (new_account)".
        /// </summary>
        protected BindingList<DataListItem> GetEntityNames(MetaDataCollection mdc)
        {
            var dlis = new BindingList<DataListItem>();

            if (mdc != null)
            {
                var entities = mdc.Entities;
                List<string> displayNames = GetDisplayNames(entities);

                foreach (var item in entities)
                {
                    if (IsValidEntity(item))
                    {
                        var displayName = GetDisplayName(item, displayNames);

                        dlis.Add
                            (new DataListItem
                            {
                                LogicalName = item.LogicalName,
                                DisplayName = displayName,
                                Metadata = item
                            }
                            );
                    }
                }
            }

            return dlis;
        }

        /// <summary>
        /// Returns only labels that occur more than once among entities having a localized label,
        /// e.g. labels A, B, A give [A].
        /// </summary>
        private List<string> GetDisplayNames(List<Microsoft.Xrm.Sdk.Metadata.EntityMetadata> entities)
        {
            List<string> displayNames = new List<string>();
            foreach (var item in entities)
            {
                if (item.DisplayName?.UserLocalizedLabel == null) continue;

                displayNames.Add(item.DisplayName.UserLocalizedLabel.Label);
            }

            return displayNames.GroupBy(s => s).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
        }

        /// <summary>
        /// Dereferences DisplayName.UserLocalizedLabel without checks, so callers must filter with
        /// IsValidEntity first.
        /// </summary>
        private string GetDisplayName(Microsoft.Xrm.Sdk.Metadata.EntityMetadata item, List<string> displayNames)
        {
            if (displayNames.Contains(item.DisplayName.UserLocalizedLabel.Label))
            {
                return $"{item.DisplayName.UserLocalizedLabel.Label} ({item.LogicalName})";
            }
            else
                return item.DisplayName.UserLocalizedLabel.Label;
        }

        /// <summary>
        /// Iterates the available list, so names with no available match are skipped. The result
        /// replaces _selectedEntities with a new sorted instance, which the grid only shows after
        /// rebinding.
        /// </summary>
        protected virtual void AddSelectedEntities(List<string> selectedItems)
        {
            if (selectedItems != null && selectedItems.Count > 0)
            {
                foreach (DataListItem entity in _availableEntities)
                {
                    if (!selectedItems.Contains(entity.LogicalName)) continue;

                    _selectedEntities.Add(entity);
                }

                // Sort items
                var sortedItems = _selectedEntities.OrderBy(x => x.DisplayName).ToList();
                _selectedEntities = new BindingList<DataListItem>(sortedItems);
            }
        }

        /// <summary>
        /// Removal is driven by the current _selectedEntities, so this must run after
        /// AddSelectedEntities; the argument only decides whether anything runs at all.
        /// </summary>
        protected void DeleteItemsFromEntities(List<string> selectedItems)
        {
            if (selectedItems != null && selectedItems.Count > 0)
            {
                foreach (DataListItem entity in _selectedEntities)
                {
                    if (!_availableEntities.Contains(entity)) continue;

                    _availableEntities.Remove(entity);
                }
            }
        }

        /// <summary>
        /// Builds the grid on first access only. RefreshDataContainer and InitializeDataContainer
        /// cast the field to DataGridView, so an override returning another control type must
        /// override those two as well.
        /// </summary>
        protected virtual Control DataContainerControl
        {
            get
            {
                if (_dataContainerControl == null)
                {
                    _dataContainerControl = new DataGridView();

                    var dataCtrl = _dataContainerControl as DataGridView;
                    dataCtrl.AllowUserToAddRows = false;
                    dataCtrl.AllowUserToDeleteRows = false;
                    dataCtrl.AllowUserToResizeColumns = false;
                    dataCtrl.AllowUserToResizeRows = false;
                    dataCtrl.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                    dataCtrl.BackgroundColor = Color.White;
                    dataCtrl.BorderStyle = BorderStyle.Fixed3D;
                    dataCtrl.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                    dataCtrl.ColumnHeadersVisible = false;
                    // The designer columns are used in this order: index 0 shows DisplayName and
                    // index 1 is the delete image, which the click and tooltip handlers test for.
                    dataCtrl.Columns.AddRange
                        (new DataGridViewColumn[]
                        {
                            _selListItemColumn,
                            _selListDelColumn
                        }
                    );
                    // Spans both layout columns so the grid sits under the combo box and the add
                    // button together.
                    tableLayoutPanel1.SetColumnSpan(dataCtrl, 2);
                    dataCtrl.Dock = DockStyle.Fill;
                    dataCtrl.Location = new System.Drawing.Point(0, 23);
                    dataCtrl.Margin = new Padding(0, 0, 1, 0);
                    dataCtrl.Name = "selListDataControl";
                    dataCtrl.ReadOnly = true;
                    dataCtrl.RowHeadersVisible = false;
                    dataCtrl.ShowEditingIcon = false;
                    dataCtrl.Size = new System.Drawing.Size(171, 45);
                    dataCtrl.TabIndex = 2;

                    #region Events

                    dataCtrl.CellClick += SelEntDG_OnCellClick;
                    dataCtrl.CellPainting += SelEntDG_OnCellPainting;
                    dataCtrl.CellToolTipTextNeeded += SelEntDG_OnCellToolTipTextNeeded;
                    dataCtrl.KeyDown += SelEntDG_OnKeyDown;

                    #endregion

                    tableLayoutPanel1.Controls.Add(_dataContainerControl, 0, 1);
                    (_dataContainerControl as ISupportInitialize).EndInit();
                }

                return _dataContainerControl;
            }
        }

        /// <summary>
        /// Clearing the source first makes the grid rebind even when _selectedEntities is still the
        /// same instance, as after a removal.
        /// </summary>
        protected virtual void RefreshDataContainer()
        {
            (_dataContainerControl as DataGridView).DataSource = null;
            (_dataContainerControl as DataGridView).DataSource = _selectedEntities;
            (_dataContainerControl as DataGridView).Refresh();
        }

        /// <summary>
        /// Disabling auto-generation keeps only the designer columns, bound through
        /// DataPropertyName "DisplayName".
        /// </summary>
        protected virtual void InitializeDataContainer()
        {
            (_dataContainerControl as DataGridView).AutoGenerateColumns = false;
            (_dataContainerControl as DataGridView).DataSource = _selectedEntities;
        }

        protected void FillEntityComboBox()
        {
            // Clearing first forces the combo box to rebind even when the same list instance is
            // assigned again.
            entityComboBox.DataSource = null;
            entityComboBox.DataSource = _availableEntities;
            entityComboBox.DisplayMember = "DisplayName";
        }

        private void SelEntDG_OnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only the image column reacts; a header click (RowIndex -1) deletes nothing but still
            // rebinds both controls.
            if (e.ColumnIndex == 1)
            {
                if (e.RowIndex > -1)
                    DeleteEntityFromSelection(e.RowIndex);
                RefreshSelListData();
            }
        }

        private void DeleteAllFromSelection()
        {
            if (_selectedEntities != null)
            {
                // Walks backwards so each removal leaves the indices still to be visited
                // unchanged.
                for (var idx = _selectedEntities.Count() - 1; idx > -1; idx--)
                    DeleteEntityFromSelection(idx);
            }
        }

        /// <summary>
        /// Entities without a non-empty localized label never reach the available list.
        /// </summary>
        private bool IsValidEntity(Microsoft.Xrm.Sdk.Metadata.EntityMetadata entity)
        {
            if (entity.DisplayName == null) return false;

            if (entity.DisplayName.UserLocalizedLabel == null) return false;

            if (string.IsNullOrEmpty(entity.DisplayName.UserLocalizedLabel.Label)) return false;

            return true;
        }

        protected List<string> GetSelectedEntities()
        {
            List<string> retList = new List<string>();
            foreach (DataListItem item in _selectedEntities)
            {
                retList.Add(item.LogicalName);
            }
            return retList;
        }

        /// <summary>
        /// With no metadata yet, the caller's list reference is stored as pending. Otherwise the
        /// names are merged into the current selection, matching items are trimmed from the
        /// available list, and both controls are rebound.
        /// </summary>
        private void SetSelectedEntities(List<string> selected)
        {
            if (selected == null) return;

            if (_metaDataCollection == null)
            {
                _unavailableSelectedEntities = selected;
                return;
            }

            AddSelectedEntities(selected);
            DeleteItemsFromEntities(selected);

            FillEntityComboBox();
            InitializeDataContainer();
        }

        /// <summary>
        /// Compares references, so assigning the same collection again changes nothing. A new
        /// collection rebuilds both lists and reapplies the pending names.
        /// </summary>
        protected virtual void SetMetaDataCollection(MetaDataCollection mdc)
        {
            if (_metaDataCollection != mdc)
            {
                _metaDataCollection = mdc;
                _availableEntities = GetEntityNames(_metaDataCollection);
                _selectedEntities = new BindingList<DataListItem>();

                if (_unavailableSelectedEntities == null) _unavailableSelectedEntities = new List<string>();
                AddSelectedEntities(_unavailableSelectedEntities);
                DeleteItemsFromEntities(_unavailableSelectedEntities);

                FillEntityComboBox();
                InitializeDataContainer();
            }
        }

        private void SelEntAdd_OnClick(object sender, EventArgs e)
        {
            AddEntityToSelected();
        }

        protected virtual void DeleteEntityFromSelection(int index)
        {
            // The item must be read at the index before DeleteMetaDataListItem removes it;
            // swapping these two lines would move the wrong item or go out of range.
            _availableEntities = AddMetaDataListItem(_selectedEntities[index], _availableEntities);
            _selectedEntities = DeleteMetaDataListItem(index, _selectedEntities);
        }

        protected virtual void AddEntityToSelected()
        {
            // SelectedIndex indexes the list the combo box is bound to, which FillEntityComboBox
            // keeps equal to _availableEntities. Adding to the selected list first leaves that
            // index valid for the removal that follows.
            if (entityComboBox.SelectedItem != null)
            {
                _selectedEntities = AddMetaDataListItem((DataListItem)entityComboBox.SelectedItem, _selectedEntities);
                _availableEntities = DeleteMetaDataListItem(entityComboBox.SelectedIndex, _availableEntities);
                RefreshSelListData();
            }
        }

        private void RefreshSelListData()
        {
            FillEntityComboBox();
            RefreshDataContainer();
        }

        /// <summary>
        /// Removes in place and returns the same instance.
        /// </summary>
        protected BindingList<DataListItem> DeleteMetaDataListItem(int index, BindingList<DataListItem> delList)
        {
            delList.RemoveAt(index);

            return delList;
        }

        /// <summary>
        /// Adds to the passed list in place, then returns a new sorted list that callers assign
        /// back, e.g. adding Contact to [Account, Lead] yields a new [Account, Contact, Lead].
        /// </summary>
        private BindingList<DataListItem> AddMetaDataListItem(DataListItem item, BindingList<DataListItem> addList)
        {
            addList.Add(item);
            return new BindingList<DataListItem>(addList.OrderBy(x => x.DisplayName).ToList());
        }

        private void EntityComboBox1_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the combo box acts like the add button.
            if (e.KeyCode == Keys.Return)
                AddEntityToSelected();
        }

        private void SelEntDG_OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
        }

        private void SelEntDG_OnCellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            // Only data rows of the image column get a tooltip; header cells are skipped.
            if (e.ColumnIndex == 1)
            {
                if (e.RowIndex > -1)
                {
                    e.ToolTipText = dx.ars(-1282683227);
                }
            }
        }

        /// <summary>
        /// Collects the row of every selected cell, removes duplicates and deletes from the highest
        /// index down so lower rows keep their indices, e.g. cells in rows 2, 0, 2 give [2, 0].
        /// Both controls are rebound once at the end.
        /// </summary>
        private void SelEntDG_OnKeyDown(object sender, KeyEventArgs e)
        {
            List<int> indices = default;
            DataGridViewCell cell = default;

            if (e.KeyCode == Keys.Delete)
            {
                if (sender is DataGridView)
                {
                    var dgv = (sender as DataGridView);

                    indices = new List<int>();
                    var enumerator = dgv.SelectedCells.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        cell = (DataGridViewCell)enumerator.Current;
                        indices.Add(cell.RowIndex);
                    }

                    indices = indices.Distinct().OrderByDescending(r => r).ToList();
                    foreach (var rowId in indices)
                    {
                        DeleteEntityFromSelection(rowId);
                    }

                    RefreshSelListData();
                }
            }
        }
    }
}
