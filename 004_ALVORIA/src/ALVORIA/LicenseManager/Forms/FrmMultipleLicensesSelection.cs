/*
 * Shows a modal dialog that lists license keys so the user can pick one, and returns the chosen
 * key or null. ShowMultipleLicenses builds the form. Its constructor turns each key into a list
 * item whose Tag is the key itself. After the dialog closes, SelectedLicenseKey holds whatever the
 * OK or Cancel handler stored. Items whose product is not in the allowed list are still shown, but
 * greyed and without a checkbox.
 */
using System.Windows.Forms;

namespace ALVORIA.LicenseManager.Forms
{
    using CrmDataProvider.Titan.Settings;
    using System.Collections.Generic;
    using CrmDataProvider.Licensing;
    using CrmDataProvider.UserControls;
    using System;
    using System.Drawing;
    using System.Linq;

    public partial class FrmMultipleLicensesSelection : Form
    {
        /// <summary>
        /// Stays null unless OK is pressed with an item selected, so closing the window by its
        /// frame also gives null.
        /// </summary>
        private string _selectedLicenseKey;

        private FrmMultipleLicensesSelection()
        {
            InitializeComponent();
        }

        private FrmMultipleLicensesSelection(IEnumerable<string> licenses, List<eProduct> availableProducts) : this()
        {
            foreach (var license in licenses)
            {
                // The tuple carries the product (Item1), the header text (Item2) and the details
                // text (Item3).
                var productResult = LicenseValidation.GetLicenseProductDisplayName(license);

                // A key that yields no display name gets no item at all, so it cannot be chosen.
                if (string.IsNullOrWhiteSpace(productResult.Item2))
                {
                    continue;
                }

                var infolist = new InfoListItem2013
                {
                    ShowButton = false,
                    ShowCheckbox = true,
                    LinkVisible = false,
                    ShowOption = false,
                    Tag = license,
                    Header = productResult.Item2,
                    Details = productResult.Item3,
                    Dock = DockStyle.Top,
                    Height = 48,
                    BorderStyle = BorderStyle.None
                };
                // Titan licenses show a fixed header instead of the name returned for the key.
                if (productResult.Item1 == eProduct.Titan)
                {
                    infolist.Header = Strings.TitanNameVersionYear;
                }

                // An unavailable product keeps its item in the list, but the item is drawn light
                // grey and has no checkbox.
                if (!availableProducts.Contains(productResult.Item1))
                {
                    infolist.ShowCheckbox = false;
                    infolist.BackColor = Color.LightGray;
                }

                this.infoListItemContainer1.Controls.Add(infolist);
            }
        }

        public string SelectedLicenseKey
        {
            get { return _selectedLicenseKey; }
            set { _selectedLicenseKey = value; }
        }

        public static string ShowMultipleLicenses(IEnumerable<string> inLicenses,
            List<eProduct> inAvailableProducts)
        {
            var form = new FrmMultipleLicensesSelection(inLicenses, inAvailableProducts);
            form.ShowDialog();
            return form.SelectedLicenseKey;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            SelectedLicenseKey = null;
            Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The Tag set in the constructor is the license key, so this returns the selected key.
            // With nothing selected, the null-conditional steps give null.
            SelectedLicenseKey = infoListItemContainer1.SelectedItem?.Tag?.ToString();
            Close();
        }
    }
}
