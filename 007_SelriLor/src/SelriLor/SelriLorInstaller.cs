/*
 * Registers the service with the Windows service control manager under a name given at install
 * time. It runs as LocalSystem with automatic start unless a logon parameter is passed. The
 * constructor chains one process installer and one service installer. Install reads the name from
 * the context parameters, rejects an empty one, and saves it into the state dictionary. Rollback
 * and Uninstall recover that saved name, falling back to the context parameter when reading it
 * fails.
 */
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace SelriLor
{
    [RunInstaller(true)]
    public class SelriLorInstaller : Installer
    {
        /// <summary>
        /// Kept as fields so Install, Rollback and Uninstall can change the account and service
        /// name after the constructor has chained both installers.
        /// </summary>
        private readonly ServiceProcessInstaller processInstaller;
        private readonly ServiceInstaller serviceInstaller;

        public SelriLorInstaller()
        {
            processInstaller = new ServiceProcessInstaller {Account = ServiceAccount.LocalSystem};
            serviceInstaller = new ServiceInstaller {StartType = ServiceStartMode.Automatic};
            // Empties the service installer's own child installer collection before it is added to
            // this installer's chain.
            serviceInstaller.Installers.Clear();
            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
        }

        public override void Install(IDictionary stateSaver)
        {
            // Only the presence of the logon parameter is checked, not its value; any value
            // switches the account from LocalSystem to User.
            if (Context.Parameters.ContainsKey(Properties.Resources.STD_Service_LOGON))
            {
                processInstaller.Account = ServiceAccount.User;
            }
            string svcName = Context.Parameters[Properties.Resources.STD_Service_Name];
            if (string.IsNullOrEmpty(svcName))
            {
                throw new System.ArgumentException(Properties.Resources.ArgEx_NoServiceName);
            }
            serviceInstaller.ServiceName = svcName;
            serviceInstaller.DisplayName = svcName;
            // Persisted so Rollback and Uninstall act on the same service name even when they run
            // without the name parameter.
            stateSaver.Add(Properties.Resources.STD_Service_Name, svcName);
            base.Install(stateSaver);
        }
        public override void Rollback(IDictionary savedState)
        {
            try
            {
                // The saved name is preferred; if reading it throws, the catch stores the context
                // parameter into the saved state and uses that name instead.
                serviceInstaller.ServiceName = (string)savedState[Properties.Resources.STD_Service_Name];
            }
            catch
            {
                savedState.Add(Properties.Resources.STD_Service_Name, Context.Parameters[Properties.Resources.STD_Service_Name]);
                serviceInstaller.ServiceName = Context.Parameters[Properties.Resources.STD_Service_Name];
            }
            base.Rollback(savedState);
        }
        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                serviceInstaller.ServiceName = (string)savedState[Properties.Resources.STD_Service_Name];
            }
            catch
            {
                serviceInstaller.ServiceName = Context.Parameters[Properties.Resources.STD_Service_Name];
            }
            base.Uninstall(savedState);
        }
    }
}
