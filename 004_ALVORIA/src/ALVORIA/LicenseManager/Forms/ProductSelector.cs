/*
 * Offers a modal list of product names and maps the picked name back to an eProduct. The
 * constructor fills the list from the eProductDisplayName names. It skips tool and helper entries
 * and shows eBranding under a Titan label. SelectProduct shows the dialog and reads the selection
 * once it closes. Both the OK button and a double-click on the list only close the form, so the
 * value read afterwards is whatever item the list had selected.
 */
namespace ALVORIA.LicenseManager.Forms
{
    using CrmDataProvider.Titan.Settings;
    using System.Collections.Generic;
    using static CrmDataProvider.Constants;
    using System.Windows.Forms;
    using System;

    public partial class ProductSelector : Form
    {
        private ProductSelector()
        {
            InitializeComponent();
            this.lbProducts.Items.Clear();
            // Entries are ordered by key, so the eBranding entry is placed by its Titan key but
            // shows its Titan display value.
            var products = new SortedDictionary<string, string>();

            foreach (var item in Enum.GetNames(typeof(eProductDisplayName)))
            {
                if (item == eProductDisplayName.LicenseManager.ToString() ||
                    item == eProductDisplayName.CrmServiceTool.ToString() ||
                    item == eProductDisplayName.OrgIdAdvertisingConverter.ToString() ||
                    item == eProductDisplayName.TitanPlugins.ToString() ||
                    item == eProductDisplayName.TitanDevSetup.ToString() ||
                    item == eProductDisplayName.TitanCustomSettings.ToString() ||
                    item == eProductDisplayName.Tschamm.ToString() ||
                    item == eProductDisplayName.TschammCustomSettings.ToString() ||
                    item == eProductDisplayName.TschammDevSetup.ToString())
                {
                    continue;
                }

                if (item == eProductDisplayName.eBranding.ToString())
                {
                    products.Add(eProductDisplayName.Titan + Strings.TitanProductListSeparator, eProductDisplayName.Titan + Strings.TitanName);
                }
                else
                {
                    products.Add(item, item);
                }
            }

            foreach (var item in products.Values)
            {
                this.lbProducts.Items.Add(item);
            }
        }
        /// <summary>
        /// Throws NullReferenceException when nothing is selected. SelectProduct relies on its
        /// catch for that case.
        /// </summary>
        private string SelectedProductName {get{ return this.lbProducts.SelectedItem.ToString(); }}

        public static eProduct SelectProduct()
        {
            var form = new ProductSelector();
            form.ShowDialog();
            var selectedProductName = eProductDisplayName.Unknown;
            try
            {
                var selection = form.SelectedProductName;
                // Only this exact text maps to eBranding. Any other text is parsed as an enum
                // name.
                if (selection == $"{eProductDisplayName.Titan}{Strings.TitanProductListSeparator}")
                {
                    selectedProductName = eProductDisplayName.eBranding;
                }
                else
                {
                    // When the parse fails, TryParse sets the out value to the enum's zero value,
                    // and that value is returned.
                    Enum.TryParse(form.SelectedProductName, out selectedProductName);
                }

                // The cast converts by numeric value, so the result is the eProduct whose number
                // matches the display-name entry.
                return (eProduct)selectedProductName;
            }

            catch
            {
                // Reached when the dialog closes with no item selected, for example when OK is
                // pressed without picking anything.
                return eProduct.Unknown;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void lbProducts_DoubleClick(object sender, EventArgs e)
        {
            Close();
        }
    }
}
