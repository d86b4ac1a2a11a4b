/*
 * Extends the WinForms MenuItem with two strings, three untyped payload objects and an image. Each
 * value sits in a private field behind a plain get/set property, with no validation or change
 * notification. MenuItem itself reads none of these values, so whatever code builds the menu or
 * handles its clicks must set them and give them meaning.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// Special menu implementation, used for getting a plugins name and startup configuration
    /// </summary>
    public class ALVORIAMenuItem : MenuItem
    {
        #region Private

        private string _launchMessage;
        private string _optionMessage;
        private Object _tag2;
        private Object _optionEnabled;
        private Object _optionDisabled;
        private Image _image;

        #endregion

        #region Public

        public string LaunchMessage
        {
            get { return _launchMessage; }

            set { _launchMessage = value; }
        }

        public string OptionMessage
        {
            get { return _optionMessage; }

            set { _optionMessage = value; }
        }

        public Object Tag2
        {
            get { return _tag2; }

            set { _tag2 = value; }
        }

        /// <summary>
        /// The property names differ from their backing fields: TagOptionEnabled returns
        /// _optionEnabled and TagOptionDisabled returns _optionDisabled.
        /// </summary>
        public Object TagOptionEnabled
        {
            get { return _optionEnabled; }

            set { _optionEnabled = value; }
        }

        public Object TagOptionDisabled
        {
            get { return _optionDisabled; }

            set { _optionDisabled = value; }
        }

        /// <summary>
        /// Only stored here; nothing in this class draws it onto the menu.
        /// </summary>
        public Image Image
        {
            get { return _image; }
            set { _image = value; }
        }

        #endregion
    }


}
