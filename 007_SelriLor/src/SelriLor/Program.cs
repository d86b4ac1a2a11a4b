using System;
using System.Collections;
using System.Configuration.Install;
using System.Linq;
using System.ServiceProcess;

namespace SelriLor
{
    /// <summary>
    /// The service executable's start. ServiceUtilWrapper runs it with "/i" or "/u" followed by
    /// the registry root and "service=&lt;name&gt;": those install or uninstall the service through
    /// SelriLorInstaller. Without them the service runs.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 0 && (args[0] == "/i" || args[0] == "/u"))
            {
                try
                {
                    SelriLorInstaller installer = new SelriLorInstaller();
                    installer.Context = new InstallContext(null, args.Skip(1).ToArray());
                    if (args[0] == "/i")
                    {
                        installer.Install(new Hashtable());
                    }
                    else
                    {
                        // No saved state: the installer takes the name from the parameters.
                        installer.Uninstall(null);
                    }
                    return 0;
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    return 1;
                }
            }
            ServiceBase.Run(new SelriVik());
            return 0;
        }
    }
}
