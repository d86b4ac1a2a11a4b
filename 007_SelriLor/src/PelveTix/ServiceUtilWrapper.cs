using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace PelveTix {
	/// <summary>
	/// Installs or uninstalls a self-installing service assembly by running it with install or uninstall arguments.
	/// </summary>
	public class ServiceUtilWrapper {
		
		readonly AssemblyName assemblyName;
		readonly string fullName;
        readonly string runnerDirectory;
        readonly string runnerPath;
        /// <summary>
		/// Prepares the installation of the service contained in the given assembly.
		/// </summary>
		/// <param name='assembly'>
		/// Assembly holding the service.
		/// </param>
		public ServiceUtilWrapper(Assembly assembly) {
            // The assembly's own file is the executable that gets run. Its directory is kept
            // alongside it.
            assemblyName = assembly.GetName();
            fullName = Path.GetFullPath(assembly.Location);
            runnerDirectory = Path.GetDirectoryName(fullName);
            runnerPath = fullName;
            // Fails early if the assembly has no file on disk, before any install is attempted.
            if (!File.Exists(runnerPath)) {
                throw new FileNotFoundException("Service Executable", runnerPath);
            }
		}
		
		/// <summary>
		/// Install the asssembly file playing the role of a Windows Service.
		/// Registers the service with the Service Controller.
		/// </summary>
		/// <param name='moreargs'>
		/// Any additional arguments to pass to the service executable.
		/// </param>
		/// <exception cref='ApplicationException'>
		/// Registering the service failed.
		/// </exception>
		public void Install(IEnumerable<string> moreargs) {
            // Any non-zero exit code from the service entry point counts as a failed install and
            // throws.
            if (ExecuteInstallUtil(true, moreargs) != 0) {
				// appears to be an error throw exception
                throw new ApplicationException(String.Format("Failed to register the service for assembly '{0}'.", assemblyName.Name));
			}
		}
		
		/// <summary>
		/// Uninstall the assembly file playing the role of a Windows Service.
		/// Removes the service from service controller.
		/// </summary>
		/// <param name='moreargs'>
		/// Any additional arguments to pass to the service executable.
		/// </param>
		public void Uninstall(IEnumerable<string> moreargs) {
            // A failed uninstall only writes a warning to standard error and does not throw.
            if (ExecuteInstallUtil(false, moreargs) != 0) {
				// appears to be an error, report a warning
				Console.Error.WriteLine("Warning: InstallUtil indicates failure removing Service for assembly {0}.", assemblyName.Name);
			}
		}

        /// <summary>
        /// Runs the service assembly in the current application domain with install or uninstall arguments.
        /// </summary>
        private int ExecuteInstallUtil(bool install, IEnumerable<string> moreargs) {
            // A per-assembly folder under common application data is created first, so the folder
            // exists before the executable is run.
            string logdir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), assemblyName.Name);
            if (!Directory.Exists(logdir))
                Directory.CreateDirectory(logdir);
            
            List<string> args = new List<string>();
            // "/u" uninstalls and "/i" installs. This flag is always the first argument, and the
            // caller's arguments follow it in order.
            if (!install)
                args.Add("/u");
            else
                args.Add("/i");

            // If the user has provided additional command-line arguments, append them now after our default set.
            args.AddRange(moreargs);

            // Run the installer in our runner's context
            return AppDomain.CurrentDomain.ExecuteAssembly(runnerPath, args.ToArray());
        }
        /// <summary>
		/// Installs the service.
		/// </summary>
		/// <param name='args'>
		/// Any additional arguments to pass to the service executable.
		/// </param>
        public static void InstallService(ICollection<string> args) {
            // Both static helpers act on the assembly that contains SelriVik. The arguments must
            // not be null, because AddRange rejects null.
            ServiceUtilWrapper w = new ServiceUtilWrapper(typeof(SelriLor.SelriVik).Assembly);
            w.Install(args);
        }

		/// <summary>
		/// Uninstalls the service.
		/// </summary>
		/// <param name='args'>
		/// Any additional arguments to pass to the service executable.
		/// </param>
        public static void UninstallService(ICollection<string> args) {
            ServiceUtilWrapper w = new ServiceUtilWrapper(typeof(SelriLor.SelriVik).Assembly);
            w.Uninstall(args);
        }

    }
}
