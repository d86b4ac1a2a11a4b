/*
 * Holds one service configuration for the host. The public constructors take either a registry
 * root, from which Configuration.NewConfiguration builds a new configuration, or an existing
 * configuration, and both pass through the private constructor. RegistryRoot is read from the
 * configuration, and UIControl and Tag let the host attach its control and any data.
 */
using System;
using System.Windows.Forms;
using SelriLor;
using SelriLor.Helper;

namespace PelveTix
{
    public class ServiceInstance
    {
        #region Members and Properties

        private SelriLor.Helper.Configuration _Config;
        #endregion

        public ServiceInstance(string inRegRoot)
            : this(inRegRoot, null)
        {
        }

        public ServiceInstance(Configuration inConfig)
            : this(null, inConfig)
        {
        }
        /// <summary>
        /// A non-null configuration is used as given; the registry root is used only when no
        /// configuration is passed.
        /// </summary>
        private ServiceInstance(string inRegRoot, Configuration inConfig)
        {
            if (inConfig != null)
            {
                _SetConfiguration(inConfig);
            }
            else
            {
                _SetConfiguration(Configuration.NewConfiguration(inRegRoot));
            }
        }
        /// <summary>
        /// Returns null when no configuration is held.
        /// </summary>
        public string RegistryRoot
        {
            get
            {
                if (this.Configuration != null)
                {
                    return this.Configuration.RegistryRoot;
                }
                else
                {
                    return null;
                }
            }
        }

        public Configuration Configuration
        {
            get { return _Config; }
        }

        private void _SetConfiguration(Configuration inConfig)
        {
            this._Config = inConfig;
        }

        #region GUI

        private Controls.ServiceControl _UIControl = null;
        public Controls.ServiceControl UIControl
        {
            get { return _UIControl; }
            set { _UIControl = value; }
        }

        private Object _Tag;
        public Object Tag
        {
	        get { return _Tag;}
	        set { _Tag = value;}
        }
        #endregion
    }
}
