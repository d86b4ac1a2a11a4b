/*
 * Modal chooser that shows only the create, update, skip and cancel rows whose flags the caller
 * passes, and returns the one clicked. GetProfileOption builds the dialog, blocks in ShowDialog,
 * then reads ChosenOption whatever the DialogResult.
 */
using System;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.Forms
{
    public partial class ProfileOptions : Form
    {
        /// <summary>
        /// Each option is its own bit, so callers combine the rows to show with |, e.g. create |
        /// skip.
        /// </summary>
        [Flags]
        public enum eOptions
        {
            create = 0x02, 
            update = 0x04,
            skip = 0x08, 
            cancel = 0x010,
        }

        private eOptions select_option;

        public eOptions ChosenOption
        {
            get
            {
                return select_option;
            }
            set
            {
                this.select_option = value;
            }
        }

        public static eOptions GetProfileOption(eOptions inOptions)
		{
			ProfileOptions fmp = new ProfileOptions(inOptions);
			DialogResult res = fmp.ShowDialog();
			
			return fmp.ChosenOption;
		}

		private ProfileOptions(eOptions in_option)
		{
			InitializeComponent();
			
			this.Focus();
            this.BringToFront();
            
			// This default means closing the window without a button returns cancel, even when the
			// cancel row is hidden.
			this.ChosenOption = eOptions.cancel;
			int height_remove = 0;

			// Each missing flag hides its top-docked 58-pixel row and shrinks the form by 58. For
			// create | skip, update and cancel are hidden and the height drops by 116.
			if((in_option & eOptions.create) != eOptions.create)
			{
				create_package.Visible = false;
				height_remove -= 58;
			}

			if((in_option & eOptions.update) != eOptions.update)
			{
				update_package.Visible = false;
				height_remove -= 58;
			}

			if((in_option & eOptions.skip) != eOptions.skip)
			{
				skip_package.Visible = false;
				height_remove -= 58;
			}

			if((in_option & eOptions.cancel) != eOptions.cancel)
			{
				cancel_package.Visible = false;
				height_remove -= 58;
			}

			this.Height += height_remove;
		}

        private void create_button_Click(object sender, EventArgs e)
        {
            ChosenOption = eOptions.create;
            Close();
        }

        private void update_button_Click(object sender, EventArgs e)
        {
            ChosenOption = eOptions.update;
            Close();
        }

        private void skip_button_Click(object sender, EventArgs e)
        {
            ChosenOption = eOptions.skip;
            Close();
        }

        private void cancel_button_Click(object sender, EventArgs e)
        {
            ChosenOption = eOptions.cancel;
            Close();
        }
	}
}
