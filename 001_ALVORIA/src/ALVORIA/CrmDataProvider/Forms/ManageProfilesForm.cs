/*
 * Lists data-provider profiles found as subkeys under the profiles registry root in the
 * current-user and local-machine hives, and lets the user edit, delete, rename or inspect one.
 * Each list entry is a ComboBoxItem: its DataValue is the subkey name, its Tag holds the loaded
 * InitParameters, and its display text starts with a hive label. Delete and rename read that label
 * back to choose the hive. load_profiles rebuilds the whole list from the registry; it runs at
 * construction and again after each confirmed delete or successful rename. Edit changes nothing
 * itself: it hands the subkey name to ApplySelected subscribers and closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.DPController;

namespace ALVORIA.CrmDataProvider.Forms
{
    public partial class ManageProfilesForm : Form
    {
        public ManageProfilesForm()
        {
            InitializeComponent();
            // load_profiles fills the list box that InitializeComponent creates, so it must run
            // second.
            load_profiles();
        }

        /// <summary>
        /// Raised with the profile chosen for editing when the dialog is closed through Edit.
        /// </summary>
        public event Action<InitParamProxy> ApplySelected;

        /// <summary>
        /// The number of profiles when the dialog was shown and when it was closed; they differ
        /// once a profile was deleted.
        /// </summary>
        public int cntBefore;
        public int cntAfter;

        protected override void OnShown(EventArgs e)
        {
            cntBefore = profiles_listbox.Items.Count;
            base.OnShown(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            cntAfter = profiles_listbox.Items.Count;
            base.OnFormClosed(e);
        }

        private void load_profiles()
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                this.profiles_listbox.Items.Clear();
                // Entries are keyed by ActiveProfile, so the list is ordered by that value rather
                // than by display text. If a later profile repeats an ActiveProfile already seen,
                // Add throws and the inner catch drops it. The current-user pass runs first, so
                // its entry wins over a matching local-machine one.
                SortedDictionary<string, object> profiles = new SortedDictionary<string, object>();

                RegistryKey rkClassKeys = Registry.CurrentUser.OpenSubKey(DPRegistryController.ProfilesRegistryRoot, false); //false: read only
                if (rkClassKeys != null)
                {
                    string[] sClassKeyList = rkClassKeys.GetSubKeyNames();

                    for (int i = 0; i < sClassKeyList.Length; i++)
                    {
                        string sKeyName = sClassKeyList[i];
                        // A profile whose parameters fail to load, or whose ActiveProfile is null
                        // or repeated, is skipped silently. The list can therefore hold fewer
                        // entries than there are subkeys.
                        try
                        {
                            InitParameters init = new InitParameters(DPRegistryController.ProfilesRegistryRoot + "\\" + sKeyName);
                            // Delete and rename test this display prefix to decide which hive to
                            // open, so the local-machine pass must keep its label exactly as
                            // written.
                            ComboBoxItem c = new ComboBoxItem(" (current user)" + init.ProfileName, sKeyName);
                            c.Tag = init;
                            profiles.Add(init.ActiveProfile, c);
                        }
                        catch { }
                    }
                }

                rkClassKeys = Registry.LocalMachine.OpenSubKey(DPRegistryController.ProfilesRegistryRoot, false); //false: read only
                if (rkClassKeys != null)
                {
                    string[] sClassKeyList = rkClassKeys.GetSubKeyNames();

                    for (int i = 0; i < sClassKeyList.Length; i++)
                    {
                        string sKeyName = sClassKeyList[i];
                        try
                        {
                            InitParameters init = new InitParameters(DPRegistryController.ProfilesRegistryRoot + "\\" + sKeyName);
                            ComboBoxItem c = new ComboBoxItem(" (local machine)" + init.ProfileName, sKeyName);
                            c.Tag = init;
                            profiles.Add(init.ActiveProfile, c);
                        }
                        catch { }
                    }
                }

                foreach (ComboBoxItem o in profiles.Values)
                    profiles_listbox.Items.Add(o);
            }
            catch { }
            finally { Cursor.Current = Cursors.Default; }
        }

        private void edit_button_Click(object sender, EventArgs e)
        {
            // Only the subkey name travels in the proxy; the hive is not passed on. The dialog
            // closes even with nothing selected, and then no event is raised.
            if (profiles_listbox.SelectedItem != null)
                ApplySelected?.Invoke(new InitParamProxy { ProfileKey = ((ComboBoxItem)profiles_listbox.SelectedItem).DataValue });
            Close();
        }

        private void delete_button_Click(object sender, EventArgs e)
        {
            if (profiles_listbox.SelectedItem != null)
            {
                ComboBoxItem selected = (ComboBoxItem)profiles_listbox.SelectedItem;
                
                RegistryKey profile_reg = null;
                // Any entry without the local-machine prefix is treated as a current-user profile.
                if (selected.DisplayName.StartsWith(" (local machine)") == true)
                    profile_reg = Registry.LocalMachine.OpenSubKey(DPRegistryController.ProfilesRegistryRoot, true); //true: read/write
                else
                    profile_reg = Registry.CurrentUser.OpenSubKey(DPRegistryController.ProfilesRegistryRoot, true); //true: read/write

                // A null key means the profiles root is absent from that hive; then nothing is
                // asked or deleted.
                if (profile_reg != null)
                {
                    if (MessageBox.Show("Delete profile?", "Confirmation", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                    {
                   		// DeleteSubKeyTree removes the profile subkey with all its values and
                   		// children. A failure is swallowed, but the list is still reloaded, so it
                   		// mirrors what remains in the registry.
                   		try { profile_reg.DeleteSubKeyTree(selected.DataValue); }
                		catch {}
         
                		load_profiles();
            		}
        		}
            }
        }

        private void listbox_DoubleClick(object sender, EventArgs e)
        {
            if (profiles_listbox.SelectedItem != null)
            {
                // Shows the parameters cached in the item's Tag as text; nothing is re-read from
                // the registry.
                MessageBox.Show(((InitParameters)((ComboBoxItem)profiles_listbox.SelectedItem).Tag).ToString(), "Information", MessageBoxButtons.OK);
            }
        }

		private void rename_button_Click(object sender, EventArgs e)
		{
			if(profiles_listbox.SelectedItem != null)
			{
				ComboBoxItem 	profile_item									= (ComboBoxItem)profiles_listbox.SelectedItem;
				RegistryKey		profile_reg										= null;
				
				if (profile_item.DisplayName.StartsWith(" (local machine)") == true)
					profile_reg = Registry.LocalMachine.OpenSubKey(DPRegistryController.ProfilesRegistryRoot, true); //true: read/write
				else
					profile_reg = Registry.CurrentUser.OpenSubKey(DPRegistryController.ProfilesRegistryRoot, true); //true: read/write
				
				
				// The root key is opened only to check that it exists; the value is written
				// through sub_reg below.
				if(profile_reg != null)
				{
					string 			newProfileName = null;

					// The input starts empty. A cancel, or an empty or whitespace-only name,
					// leaves the profile untouched.
					if(Forms.Controls.InputBox("New profile name", "", ref newProfileName) == DialogResult.OK)
					{
						if(string.IsNullOrWhiteSpace(newProfileName) == false)
						{
							try
							{
								RegistryKey sub_reg = null;
								if (profile_item.DisplayName.StartsWith(" (local machine)") == true)
									sub_reg = Registry.LocalMachine.OpenSubKey(DPRegistryController.ProfilesRegistryRoot + "\\" + profile_item.DataValue, true); //true: read/write
								else
									sub_reg = Registry.CurrentUser.OpenSubKey(DPRegistryController.ProfilesRegistryRoot + "\\" + profile_item.DataValue, true); //true: read/write
					                	
						        // Only the profile name (the Description value) changes; the subkey name stored in
						        // DataValue stays the same, so the profile keeps its registry
						        // location. If the subkey is gone, sub_reg is null and the
						        // exception is swallowed.
						        sub_reg.SetValue(DPRegistryController.eRegKeys.Description.ToString(), newProfileName);
						        profile_item.DisplayName = newProfileName;
						        this.profiles_listbox.SelectedItem = profile_item;

                				// Reloading replaces every item, including the one just edited, so
                				// the list shows whatever the registry now yields.
                				load_profiles();
							}
							catch
							{}
						}
					}
				}
			}
		}
    }
}
