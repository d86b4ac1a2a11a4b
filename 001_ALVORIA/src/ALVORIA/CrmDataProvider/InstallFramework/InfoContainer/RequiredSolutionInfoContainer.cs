/*
 * Describes one solution for the install framework to import, as a bag of settable options that
 * other code reads. The constructor sets the defaults: the solution is required for hosted and
 * live connections, no confirmation prompt is shown, a Yes/No dialog treats Yes as the positive
 * result, AutoconfirmOnSolutionExists is on, and ribbon diff XML dependencies are added. A few
 * getters derive their values. The confirmation message and header fall back to generated text
 * when blank, the security role list is created on first read, and InstallIfPresent and
 * InstallIfAbsent share one field.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.InstallFramework.InfoContainer
{
    public class RequiredSolutionInfoContainer
    {
        /// <summary>
        /// The connection types a solution is required for, combined as flags.
        /// </summary>
        [Flags]
        public enum eCrmConnection
        {
            /// <summary>
            /// The values are distinct bits (4, 1, 2), so they combine with |. The constructor's
            /// default Hosted|Live equals 3 and leaves Standard out.
            /// </summary>
            crmStandard = 4,
            crmHosted = 1,
            crmLive = 2
        }

        public enum eOperator
        {
            equal = 0,
            greater = 1,
            greaterequal = 2,
            lesser = 3,
            lesserequal = 4,
            unequal = 5
        }

        private String _solutionFile;

        private String _ConfirmImportMessage;

        private String _ConfirmImportMessageHeader;

        /// <summary>
        /// This is the single backing field for both InstallIfPresent and InstallIfAbsent. Because
        /// it starts true, InstallIfAbsent starts false.
        /// </summary>
        private bool _InstallIfPresent = true;

        public RequiredSolutionInfoContainer()
        {
            RequiredForConnectionType = eCrmConnection.crmHosted | eCrmConnection.crmLive;
            // Null leaves no connection type selected here, which differs from any flag value.
            IgnoreImportErrorForConnectionType = null;
            ConfirmImportSolution = false;
            ConfirmImportOptions = MessageBoxButtons.YesNo;
            ConfirmImportPositiveResult = DialogResult.Yes;
            AutoconfirmOnSolutionExists = true;
            AddRibbonDiffXmlDepenencies = true;
        }

        public String SolutionFile
        {
            get
            {
                return _solutionFile;
            }
            set
            {
                _solutionFile = value;
            }
        }

        public Version RequiredVersion { get; set; }

        public bool ImportAsProtected { get; set; }

        public bool AlwaysUpdate { get; set; }

        public bool AutoDetect { get; set; }

        public eCrmConnection RequiredForConnectionType { get; set; }

        public eCrmConnection? IgnoreImportErrorForConnectionType { get; set; }

        public String IgnoreImportErrorMessage { get; set; }

        public bool SupressImportErrorMessage { get; set; }

        /// <summary>
        /// The delegate receives this container and a ManagedConnection and returns a bool. It
        /// stays null unless a caller assigns it.
        /// </summary>
        public System.Func<RequiredSolutionInfoContainer, ManagedConnection, bool> ImportErrorAction { get; set; }

        public bool ImportErrorOriginalresult { get; set; }

        public eOperator DependentFromSolutionVersionOperator { get; set; }

        public Version DependentFromSolutionVersion { get; set; }

        public string DependentFromSolution { get; set; }

        public String SolutionName { get; set; }

        public bool IsCDSAwareSolution { get; set; }

        public bool EnforceSyncImport { get; set; }

        public bool OverwriteUnmanagedCustomizations { get; set; }

        public bool AddRibbonDiffXmlDepenencies { get; set; }

        private List<String> _RequiredSecurityRoles;

        /// <summary>
        /// The list is created on first read and has no setter, so it never returns null and
        /// callers fill it by adding to the returned list.
        /// </summary>
        public List<string> RequiredSecurityRoles
        {
            get
            {
                if (_RequiredSecurityRoles == null)
                {
                    _RequiredSecurityRoles = new List<string>();
                }
                return _RequiredSecurityRoles;
            }
        }


        public bool ConfirmImportSolution { get; set; }

        public bool AutoconfirmOnSolutionExists { get; set; }

        public DialogResult ConfirmImportPositiveResult { get; set; }

        public MessageBoxButtons ConfirmImportOptions { get; set; }

        public RichTextContent RichTextContent { get; set; }

        /// <summary>
        /// When the stored text is null or whitespace, the getter builds a default from the file
        /// name. For example, a SolutionFile of C:\Sol\Core.zip gives "Solution Core.zip will be
        /// generated or updated." If Path.GetFileName throws, the catch falls through and the blank
        /// stored value is returned.
        /// </summary>
        public String ConfirmImportMessage
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_ConfirmImportMessage))
                {
                    try
                    {
                        return "Solution " + System.IO.Path.GetFileName(SolutionFile) + " will be generated or updated.";
                    }
                    catch
                    {
                    }
                }
                return _ConfirmImportMessage;
            }
            set
            {
                _ConfirmImportMessage = value;
            }
        }

        /// <summary>
        /// The getter returns the fixed header text whenever the stored header is null or
        /// whitespace. Any non-blank value that has been set is returned instead.
        /// </summary>
        public String ConfirmImportMessageHeader
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_ConfirmImportMessageHeader))
                {
                    try
                    {
                        return "Install/Update Solution";
                    }
                    catch
                    {
                    }
                }
                return _ConfirmImportMessageHeader;
            }
            set
            {
                _ConfirmImportMessageHeader = value;
            }
        }

        public bool InstallIfPresent
        {
            get
            {
                return _InstallIfPresent;
            }
            set
            {
                _InstallIfPresent = value;
            }
        }

        /// <summary>
        /// This is an inverse view of _InstallIfPresent. Setting InstallIfAbsent to true sets
        /// InstallIfPresent to false, and the reverse also holds.
        /// </summary>
        public bool InstallIfAbsent
        {
            get
            {
                return _InstallIfPresent == false;
            }
            set
            {
                _InstallIfPresent = !value;
            }
        }

        public bool UseAbsolutePath { get; set; }
    }
}
