/*
 * Carries the product, product type and integer return code of an install step as plain settable
 * properties, with no validation and no logic beyond field-backed getters and setters.
 */
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.InstallFramework.InfoContainer
{

    public class DefaultBackupContainer
    {

        private eProduct _installProduct;

        public eProduct InstallProduct
        {
            get { return _installProduct; }
            set { _installProduct = value; }
        }

        private eProductType _installProductType;

        public eProductType InstallProductType
        {
            get { return _installProductType; }
            set { _installProductType = value; }
        }

        private int _returnCode;

        public int ReturnCode
        {
            get { return _returnCode; }
            set { _returnCode = value; }
        }

    }
}
