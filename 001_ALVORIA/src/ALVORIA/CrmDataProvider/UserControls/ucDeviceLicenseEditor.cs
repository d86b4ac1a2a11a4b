/*
 * A per-device license editor that keeps a chosen set of computers and saves it in a settings
 * entity as the "LicensedDevices" value. Computers come from Active Directory, one domain at a
 * time as picked in the combo box, plus free-typed names in a second list. Checked directory
 * entries for every visited domain are kept in selectedDevices, so switching domains hides but
 * keeps earlier choices. Assigning ReflectedLicense with a per-device license enables the editor,
 * loads the saved selection and starts the used/available counter. OK saves and raises
 * OnDeviceListUpdateAsString; Cancel raises OnDeviceListCancel.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.Licensing;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.UserControls
{
  public partial class ucDeviceLicenseEditor : UserControl
  {
    /// <summary>
    /// Receives the selected directory devices as "name@domain" strings; typed-in names are not
    /// part of this list.
    /// </summary>
    public delegate void DeviceListUpdateRequestAsString(StringCollection deviceNames);
    public delegate void VoidEvent();

    public event DeviceListUpdateRequestAsString OnDeviceListUpdateAsString;
    public event VoidEvent OnDeviceListCancel;

    private bool showUserInfo;
    private Domain currentDomain;
    /// <summary>
    /// Checked directory entries per domain; the list view shows only one domain, so this map holds
    /// the choices for all domains across switches.
    /// </summary>
    private Dictionary<Domain, List<DirectoryEntry>> selectedDevices = new Dictionary<Domain, List<DirectoryEntry>>();
    /// <summary>
    /// Set while LoadADDevices fills the list so ItemChecked events during the fill are ignored.
    /// </summary>
    private bool loadingADDevices;
    /// <summary>
    /// Set while RestoreCheckedADDevices re-checks items, so the check handlers neither prompt nor
    /// write back into the list being iterated.
    /// </summary>
    private bool restoringChecks;
    private LicenseResult reflectedLicense;
    private ALVORIA.CrmDataProvider.Translation.Translation localTranslator;
    private bool itemAdded;

    /// <summary>
    /// LoadDomains runs before the license check; selecting the current domain there already fills
    /// the directory list through cmbDomain_SelectedIndexChanged.
    /// </summary>
    public ucDeviceLicenseEditor()
    {
      InitializeComponent();
      LoadDomains();
      IDebugger debugger = null;
      if (Debugger.DebuggingIsActive)
      {
        // The debugger session is closed in the finally block even if CheckLicense throws.
        debugger = Debugger.UserDebugger.StartMemberDebugging("ucDeviceLicenseEditor", (string)null);
      }
      try
      {
        LicenseValidation.CheckLicense(LicenseHelperDotNet.CreateLicenseRequiredInformation(ManagedConnection.Instance.Product, Assembly.GetExecutingAssembly(), ManagedConnection.Instance), false, debugger);
        localTranslator = ManagedConnection.Instance.DefaultTranslator;
      }
      finally
      {
        if (debugger != null)
        {
          debugger.StopMemberDebugging();
        }
      }
    }

    public bool ItemAdded
    {
      get { return itemAdded; }
      set { itemAdded = value; }
    }

    /// <summary>
    /// Each translation key equals the control name, with the designer text as the fallback.
    /// </summary>
    public void TranslateControls()
    {
      lblTop.Text = LocalTranslator.TranslateString("lblTop", "Lizenzberechtigte");
      Label5.Text = LocalTranslator.TranslateString("Label5", "Name");
      grboxAD.Text = LocalTranslator.TranslateString("grboxAD", "Objekte im aktuellen Active Directory");
      grboxOwnDevices.Text = LocalTranslator.TranslateString("grboxOwnDevices", "Benutzerdefinierte Objecte");
      Label6.Text = LocalTranslator.TranslateString("Label6", "Name");
      btnAdd.Text = LocalTranslator.TranslateString("btnAdd", "Add");
      lblCounter.Text = LocalTranslator.TranslateString("lblCounter", "42 Lizenzen Verwendet");
      btnCancel.Text = LocalTranslator.TranslateString("btnCancel", "Abbrechen");
      lstOwnDevices.Columns["colOwnDevices"].Text = LocalTranslator.TranslateString("colOwnDevices", "DEVICE NAME");
      lstADDeviceObjects.Columns["ColumnHeader"].Text = LocalTranslator.TranslateString("ColumnHeader", "DEVICE NAME");
      lstADDeviceObjects.Columns["columnHeader2"].Text = LocalTranslator.TranslateString("columnHeader2", "Gruppe");
    }

    public ALVORIA.CrmDataProvider.Translation.Translation LocalTranslator
    {
      get { return localTranslator; }
      // A null value falls back to the connection's default translator; any failure while
      // retranslating is swallowed, so the setter never throws.
      set
      {
        localTranslator = value;
        try
        {
          if (localTranslator == null)
          {
            localTranslator = ManagedConnection.Instance.DefaultTranslator;
          }
          TranslateControls();
        }
        catch
        {
        }
      }
    }

    private void SaveSettings(ManagedConnection connection)
    {
      SettingsEntity settings = SettingsEntity.CreateOrRetrieveSettingsEntity(ManagedConnection.Instance.Product, connection);
      if (settings != null)
      {
        string value = string.Empty;
        foreach (string device in GetSelectedDevices())
        {
          value = string.Concat(value, device, "|");
        }
        foreach (ListViewItem item in lstOwnDevices.Items)
        {
          if (item.Checked)
          {
            value = string.Concat(value, item.Text, "|");
          }
        }
        settings.SetValue("LicensedDevices", value);
      }
    }

    /// <summary>
    /// Reads the format SaveSettings writes; empty pieces from the trailing '|' are dropped by
    /// RemoveEmptyEntries.
    /// </summary>
    private void LoadSettings()
    {
      SettingsEntity settings = SettingsEntity.CreateOrRetrieveSettingsEntity(ManagedConnection.Instance.Product, ManagedConnection.Instance);
      if (settings != null)
      {
        string productName = ((eProductDisplayName)ManagedConnection.Instance.Product).ToString();
        // Appends " - " and the product display name to the title on each call.
        lblTop.Text = string.Concat(lblTop.Text, " - ", productName);
        foreach (string entry in settings.GetValue("LicensedDevices", string.Empty, false, false).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
        {
          // Entries without '@' are typed-in names and come back as checked items in the custom
          // list.
          if (entry.IndexOf("@") == -1)
          {
            ListViewItem item = new ListViewItem();
            item.Text = entry;
            item.Tag = null;
            item.Checked = true;
            lstOwnDevices.Items.Add(item);
          }
          else
          {
            string deviceName = entry.Substring(0, entry.IndexOf("@"));
            string domainName = entry.Substring(entry.IndexOf("@") + 1);
            Dictionary<Domain, List<DirectoryEntry>> domainEntries = new Dictionary<Domain, List<DirectoryEntry>>();
            // Only domains listed in the combo box are matched; an entry whose domain is not
            // listed is dropped.
            foreach (ComboBoxItem comboItem in cmbDomain.Items)
            {
              if (comboItem.DisplayName == domainName)
              {
                Domain domain = (Domain)comboItem.Tag;
                List<DirectoryEntry> selected = null;
                if (selectedDevices.ContainsKey(domain))
                {
                  selected = selectedDevices[domain];
                }
                else
                {
                  selected = new List<DirectoryEntry>();
                  selectedDevices.Add(domain, selected);
                }
                List<DirectoryEntry> entries = null;
                if (domainEntries.ContainsKey(domain))
                {
                  entries = domainEntries[domain];
                  foreach (DirectoryEntry directoryEntry in entries)
                  {
                    // Directory names are RDNs such as "CN=PC01", so the comparison is against
                    // "cn=" plus the lowered device name.
                    if (directoryEntry.Name.ToLower() == string.Concat("cn=", deviceName.ToLower()))
                    {
                      selected.Add(directoryEntry);
                    }
                  }
                  break;
                }
                // Searches every computer object in the domain and adds those whose name matches
                // to that domain's selection.
                DirectorySearcher searcher = new DirectorySearcher(domain.GetDirectoryEntry(), "(objectCategory=computer)");
                SearchResultCollection results = searcher.FindAll();
                entries = new List<DirectoryEntry>();
                foreach (SearchResult result in results)
                {
                  DirectoryEntry directoryEntry = new DirectoryEntry(result.Path);
                  if (directoryEntry.Name.ToLower() == string.Concat("cn=", deviceName.ToLower()))
                  {
                    selected.Add(directoryEntry);
                  }
                  entries.Add(directoryEntry);
                }
                domainEntries.Add(domain, entries);
                break;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Setting a value whose LicenseType is not perDevice disables the content panel and returns
    /// without loading anything.
    /// </summary>
    public LicenseResult ReflectedLicense
    {
      get { return reflectedLicense; }
      set
      {
        reflectedLicense = value;
        if (reflectedLicense.LicenseType != LicenseResult.eLicenseType.perDevice)
        {
          // The captions depend on the panel's state before this call: already disabled shows the
          // no-license text, otherwise the normal captions are set.
          if (!pnlMainContent.Enabled)
          {
            grboxAD.Text = LocalTranslator.TranslateString("NoPerDeviceLicense", "Keine Lizenz pro Gerät vorhanden");
            grboxOwnDevices.Text = LocalTranslator.TranslateString("NoPerDeviceLicense", "Keine Lizenz pro Gerät vorhanden");
          }
          else
          {
            grboxAD.Text = LocalTranslator.TranslateString("grboxAD", "Objekte im aktuellen Active Directory");
            grboxOwnDevices.Text = LocalTranslator.TranslateString("grboxOwnDevices", "Benutzerdefinierte Objecte");
          }
          pnlMainContent.Enabled = false;
          return;
        }
        pnlMainContent.Enabled = true;
        lblCounter.Visible = true;
        // Any failure while loading or restoring is swallowed, so the counter is still updated
        // afterwards.
        try
        {
          LoadSettings();
          RestoreCheckedADDevices();
        }
        catch
        {
        }
        UpdateCounter();
      }
    }

    /// <summary>
    /// Replaces the stored list for currentDomain with the Tags of the currently checked items;
    /// with no currentDomain nothing is stored.
    /// </summary>
    private void StoreCheckedADDevices()
    {
      if (currentDomain != null)
      {
        Domain domain = currentDomain;
        List<DirectoryEntry> entries = null;
        if (selectedDevices.ContainsKey(domain))
        {
          entries = selectedDevices[domain];
        }
        else
        {
          entries = new List<DirectoryEntry>();
          selectedDevices.Add(domain, entries);
        }
        entries.Clear();
        foreach (ListViewItem item in lstADDeviceObjects.Items)
        {
          if (item.Checked)
          {
            entries.Add((DirectoryEntry)item.Tag);
          }
        }
      }
    }

    /// <summary>
    /// Does nothing until a per-device license has made the counter visible.
    /// </summary>
    private void UpdateCounter()
    {
      if (lblCounter.Visible)
      {
        // Counts stored entries for every domain plus checked typed-in names.
        int used = 0;
        foreach (KeyValuePair<Domain, List<DirectoryEntry>> pair in selectedDevices)
        {
          used += pair.Value.Count;
        }
        foreach (ListViewItem item in lstOwnDevices.Items)
        {
          if (item.Checked)
          {
            used++;
          }
        }
        int difference;
        // Example: 5 granted and 7 used gives red text with the exceeded label and 2; 10 granted
        // and 6 used gives green text and 4 available.
        if (reflectedLicense.GrantedLicences - used < 0)
        {
          lblCounter.ForeColor = Color.Red;
          string exceededText = LocalTranslator.TranslateString("lblCounterExceeded", "42 Lizenzen Verwendet");
          difference = used - reflectedLicense.GrantedLicences;
          lblCounter.Text = exceededText + difference.ToString();
          return;
        }
        lblCounter.ForeColor = Color.Green;
        string freeText = LocalTranslator.TranslateString("lblCounter", "Verfügbare Lizenzen: ");
        difference = reflectedLicense.GrantedLicences - used;
        lblCounter.Text = freeText + difference.ToString();
      }
    }

    /// <summary>
    /// Re-checks items of the selected domain that appear in selectedDevices.
    /// </summary>
    private void RestoreCheckedADDevices()
    {
      if (cmbDomain.SelectedItem != null)
      {
        Domain domain = (Domain)((ComboBoxItem)cmbDomain.SelectedItem).Tag;
        if (selectedDevices.ContainsKey(domain))
        {
          restoringChecks = true;
          foreach (DirectoryEntry entry in selectedDevices[domain])
          {
            foreach (ListViewItem item in lstADDeviceObjects.Items)
            {
              // Compared by NativeGuid because each search creates new DirectoryEntry objects, so
              // the stored ones are never the same instances as the item Tags.
              if (((DirectoryEntry)item.Tag).NativeGuid == entry.NativeGuid)
              {
                item.Checked = true;
              }
            }
          }
          restoringChecks = false;
        }
      }
    }

    private void LoadDomains()
    {
      Domain current;
      // Outside a Windows domain (and under Mono, which has no directory client) there is no
      // domain to list; the editor then offers the typed-in devices only.
      try
      {
        current = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain));
      }
      catch (Exception)
      {
        return;
      }
      // Lists every domain of the current domain's forest and preselects the current one.
      DomainCollection domains = current.Forest.Domains;
      ComboBoxItem selectedItem = null;
      cmbDomain.Items.Clear();
      foreach (Domain domain in domains)
      {
        ComboBoxItem item = new ComboBoxItem(domain.Name, domain.Name);
        item.Tag = domain;
        if (domain.Name == current.Name)
        {
          selectedItem = item;
        }
        cmbDomain.Items.Add(item);
      }
      // Assigning SelectedItem raises SelectedIndexChanged, which loads that domain's computers.
      cmbDomain.SelectedItem = selectedItem;
    }

    /// <summary>
    /// Rebuilds the list with all computer objects of the domain, sorted by name.
    /// </summary>
    private void LoadADDevices(Domain domain)
    {
      DirectorySearcher searcher = new DirectorySearcher(domain.GetDirectoryEntry(), "(objectCategory=computer)");
      SearchResultCollection results = searcher.FindAll();
      lstADDeviceObjects.Items.Clear();
      loadingADDevices = true;
      SortedList<string, ListViewItem> sortedItems = new SortedList<string, ListViewItem>();
      foreach (SearchResult result in results)
      {
        DirectoryEntry entry = new DirectoryEntry(result.Path);
        ListViewItem item = new ListViewItem();
        // The text after '=' is shown: "CN=PC01" becomes "PC01", and a parent "OU=Sales" becomes
        // the group "Sales".
        item.Text = entry.Name.Substring(entry.Name.IndexOf("=") + 1);
        item.SubItems.Add(entry.Parent.Name.Substring(entry.Parent.Name.IndexOf("=") + 1));
        item.Tag = entry;
        // SortedList keys must be unique, so two computers with the same name make Add throw.
        sortedItems.Add(item.Text, item);
      }
      foreach (KeyValuePair<string, ListViewItem> pair in sortedItems)
      {
        lstADDeviceObjects.Items.Add(pair.Value);
      }
      loadingADDevices = false;
    }

    /// <summary>
    /// Shows or hides the extra server and user rows and grows or shrinks the top panel by 60
    /// pixels; the change check keeps the height from drifting on repeated assignments.
    /// </summary>
    public bool ShowUserInfo
    {
      get { return showUserInfo; }
      set
      {
        if (showUserInfo != value)
        {
          showUserInfo = value;
          if (showUserInfo)
          {
            pnltop2.Height += 60;
            panel7.Visible = true;
            return;
          }
          panel7.Visible = false;
          pnltop2.Height -= 60;
        }
      }
    }

    private void btnReload_Click(object sender, EventArgs e)
    {
      ShowUserInfo = !ShowUserInfo;
    }

    /// <summary>
    /// The order matters: checks are stored under the previous currentDomain before the list is
    /// replaced, then restored for the new domain, and only then is currentDomain switched.
    /// </summary>
    private void cmbDomain_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (cmbDomain.SelectedItem != null)
      {
        StoreCheckedADDevices();
        LoadADDevices((Domain)((ComboBoxItem)cmbDomain.SelectedItem).Tag);
        RestoreCheckedADDevices();
        currentDomain = (Domain)((ComboBoxItem)cmbDomain.SelectedItem).Tag;
      }
    }

    /// <summary>
    /// Skipped entirely while the list is filled; during a restore only the counter is refreshed.
    /// </summary>
    private void lstADDeviceObjects_ItemChecked(object sender, ItemCheckedEventArgs e)
    {
      if (!loadingADDevices)
      {
        if (!restoringChecks)
        {
          StoreCheckedADDevices();
        }
        UpdateCounter();
      }
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
      if (OnDeviceListCancel != null)
      {
        OnDeviceListCancel();
      }
    }

    /// <summary>
    /// Stores the visible domain's checks first so they are included.
    /// </summary>
    private StringCollection GetSelectedDevices()
    {
      StoreCheckedADDevices();
      StringCollection devices = new StringCollection();
      foreach (KeyValuePair<Domain, List<DirectoryEntry>> pair in selectedDevices)
      {
        string domainName = pair.Key.Name;
        foreach (DirectoryEntry entry in pair.Value)
        {
          string deviceName = entry.Name.Substring(entry.Name.IndexOf("=") + 1);
          devices.Add(string.Concat(deviceName, "@", domainName));
        }
      }
      return devices;
    }

    /// <summary>
    /// Saves before raising the event, so handlers see the settings already written.
    /// </summary>
    private void btnOK_Click(object sender, EventArgs e)
    {
      SaveSettings(ManagedConnection.Instance);
      if (OnDeviceListUpdateAsString != null)
      {
        OnDeviceListUpdateAsString(GetSelectedDevices());
      }
    }

    /// <summary>
    /// An empty name box does nothing.
    /// </summary>
    private void btnAdd_Click(object sender, EventArgs e)
    {
      if (!string.IsNullOrEmpty(txtDeviceName.Text))
      {
        Domain domain = currentDomain;
        string deviceName = txtDeviceName.Text;
        bool found = false;
        string existingName = string.Empty;
        foreach (KeyValuePair<Domain, List<DirectoryEntry>> pair in selectedDevices)
        {
          foreach (DirectoryEntry entry in pair.Value)
          {
            string name = entry.Name.Substring(entry.Name.IndexOf("=") + 1);
            // Prefix match, case-insensitive: typing "pc0" matches an existing "PC01", but "PC01x"
            // does not match "PC01".
            if (name.ToLower().StartsWith(deviceName.ToLower()))
            {
              existingName = name;
              found = true;
              break;
            }
          }
          if (found)
          {
            break;
          }
        }
        foreach (ListViewItem item in lstOwnDevices.Items)
        {
          if (item.Text.ToLower().StartsWith(deviceName.ToLower()))
          {
            existingName = item.Text;
            found = true;
            break;
          }
        }
        if (found && MessageBox.Show("Das Gerät " + deviceName + " ähnelt dem bereits gewählten Gerät " + existingName + Environment.NewLine + "Trotzdem fortfahren?", "Doppelter Eintrag", MessageBoxButtons.YesNo) == DialogResult.No)
        {
          return;
        }
        // If the typed name does not contain the current domain name, the user may have it
        // appended: "pc01" in "corp.example" becomes "pc01.corp.example".
        if (domain != null && deviceName.ToLower().IndexOf(domain.Name.ToLower()) < 0 && MessageBox.Show("Das Gerät " + deviceName + " enthält keinen Domänennamen." + Environment.NewLine + "Soll stattdessen " + deviceName + "." + domain.Name + " verwendet werden?", "Domäne ergänzen", MessageBoxButtons.YesNo) == DialogResult.Yes)
        {
          deviceName = deviceName + "." + domain.Name;
        }
        ListViewItem newItem = new ListViewItem();
        newItem.Text = deviceName;
        newItem.Tag = null;
        newItem.Checked = true;
        // ItemAdded is set around Add so lstOwnDevices_ItemChecked skips its own duplicate prompt
        // for the new checked item.
        ItemAdded = true;
        lstOwnDevices.Items.Add(newItem);
        ItemAdded = false;
        UpdateCounter();
      }
    }

    /// <summary>
    /// A newly checked typed-in name is only warned about when another custom entry starts with it;
    /// the check is kept either way.
    /// </summary>
    private void lstOwnDevices_ItemChecked(object sender, ItemCheckedEventArgs e)
    {
      if (ItemAdded)
      {
        return;
      }
      if (e.Item.Checked)
      {
        string deviceName = e.Item.Text;
        string existingName = string.Empty;
        bool found = false;
        foreach (ListViewItem item in lstOwnDevices.Items)
        {
          if (item != e.Item && item.Text.ToLower().StartsWith(deviceName.ToLower()))
          {
            existingName = item.Text;
            found = true;
            break;
          }
        }
        if (found)
        {
          MessageBox.Show("Das Gerät " + deviceName + " ähnelt dem Eintrag " + existingName + Environment.NewLine + "Bitte prüfen Sie die Auswahl.", "Hinweis", MessageBoxButtons.OK);
        }
      }
      UpdateCounter();
    }

    /// <summary>
    /// ItemCheck fires before the state changes, so setting NewValue to Unchecked cancels the check
    /// when the user answers No.
    /// </summary>
    private void lstADDeviceObjects_ItemCheck(object sender, ItemCheckEventArgs e)
    {
      if (restoringChecks)
      {
        return;
      }
      if (e.NewValue == CheckState.Checked)
      {
        string deviceName = lstADDeviceObjects.Items[e.Index].Text;
        string existingName = null;
        bool found = false;
        // Only the typed-in names are compared here, by the same case-insensitive prefix rule as
        // in btnAdd_Click.
        foreach (ListViewItem item in lstOwnDevices.Items)
        {
          if (item.Text.ToLower().StartsWith(deviceName.ToLower()))
          {
            existingName = item.Text;
            found = true;
            break;
          }
        }
        if (found && MessageBox.Show("Das Gerät " + deviceName + " ähnelt dem bereits gewählten Gerät " + existingName + Environment.NewLine + "Trotzdem fortfahren?", "Doppelter Eintrag", MessageBoxButtons.YesNo) == DialogResult.No)
        {
          e.NewValue = CheckState.Unchecked;
        }
      }
    }
  }
}
