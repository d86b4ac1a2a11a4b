/*
 * Manages NTFS access rights on directory trees for a principal given either as a CRM user GUID or
 * as a Windows or directory account name. Methods that add, remove or check a principal's entries,
 * or set it as owner, first turn a GUID into the user's domain name through CRM. They then look
 * the name up by directory search in the current process's domain, falling back to an NTAccount
 * built from the name, and read or rewrite ACLs through DirectoryInfo, FileInfo and their security
 * objects. InitiateDirectory chains the grant, ownership, inheritance and removal methods to hand
 * a whole tree to one principal, while UserHasFullControl and CheckUserInGroup answer access
 * questions. Caught failures become a false, null or empty-list result, several catch blocks also
 * store the exception in Debugger.UserDebugger.LastException, and debug messages are sent through
 * ManagedConnection.Instance only while Debugger.DebuggingIsActive is true.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using CrmDataProvider.CRMWebService;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.PerfectCoding;



namespace ALVORIA.CrmDataProvider.AccessSecurity 
{
    using DirectoryInfo = System.IO.DirectoryInfo;
    /// <summary>
    /// The class has no fields of its own. The only shared state it writes is
    /// Debugger.UserDebugger.LastException, so after a false result from a method with an outer
    /// catch, that property holds the exception from the most recent failure that reached such a
    /// catch, until a later one overwrites it.
    /// </summary>
    public static class NTDirectorySecurity {
        /// <summary>
        /// Runs five steps over the tree: full control for the principal, ownership to it,
        /// inherited rules cut off at the top directory, every other rule removed, then full
        /// control again. The results are joined with the non-short-circuit &amp;, so every step
        /// runs even after an earlier one returns false, and the result is true only when all five
        /// return true. The first grant puts explicit rules in place before inheritance is cut,
        /// since RemoveInheritablePermissons drops inherited rules instead of copying them.
        /// </summary>
        public static bool InitiateDirectory (string inDirectoryName, string inADPrincipalOrCrmGUID) 
        {
            if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg (dx.ars (-1282724209));
            }
            bool myRetVal = NTDirectorySecurity.GrantFullControl (inDirectoryName, inADPrincipalOrCrmGUID);
            if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg (dx.ars (-1282724524));
            }
            myRetVal &= NTDirectorySecurity.TakeDirectoryOwnerShip (inDirectoryName, inADPrincipalOrCrmGUID);
            if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg (dx.ars (-1282724377));
            }
            // Passing true switches each immediate subdirectory back to inheriting once the top
            // directory holds only explicit rules, so those subdirectories take what remains here
            // instead of what lies above.
            myRetVal &= NTDirectorySecurity.RemoveInheritablePermissons (inDirectoryName, true);
            if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg (dx.ars (-1282724421));
            }
            // Removal works bottom-up over the tree and keeps a rule only when its identity
            // matches this principal by Windows user SID or by translated SID.
            myRetVal &= NTDirectorySecurity.RemoveAllAccess (inDirectoryName, inADPrincipalOrCrmGUID);
            if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg (dx.ars (-1282724209));
            }
            // The closing grant adds full-control rules for the principal again wherever the
            // removal pass deleted them, for example a rule whose identity neither comparison in
            // RemoveDirectorySecurity could match to the principal.
            return myRetVal & NTDirectorySecurity.GrantFullControl (inDirectoryName, inADPrincipalOrCrmGUID);	
        }

        public static bool InitiateDirectory (string inDirectoryName, string inADPrincipalOrCrmGUID, string inBackupADPrincipalOrCrmGUID) 
        {
            // The backup principal is granted after RemoveAllAccess has finished, so its rules are
            // not removed, and & makes this grant run even when the main sequence returned false.
            return NTDirectorySecurity.InitiateDirectory (inDirectoryName, inADPrincipalOrCrmGUID) & NTDirectorySecurity.GrantFullControl (inDirectoryName, inBackupADPrincipalOrCrmGUID);
        }

        /// <summary>
        /// Accepts either a CRM user GUID or a name that is already usable. A string that parses as
        /// a GUID is fetched as a CRM record with all columns, and when the record comes back as a
        /// SystemUser its DomainName is returned. In every other case, including a non-GUID string,
        /// a null input, a failed CRM call or an entity of another type, the input comes back
        /// unchanged, so callers can pass account names through this method without a separate
        /// check.
        /// </summary>
        public static string GetNTPrincipalFromIdentifiers (string inNTPrincipalOrCrmGUID) 
        {
            SystemUser mySystemUser = null;
            string myRetVal;

            try 	
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282724797) + inNTPrincipalOrCrmGUID);
                }
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282724825));
                }
                // new Guid throws FormatException for a string that is not a GUID and
                // ArgumentNullException for null, and both end in the empty catch and the
                // pass-through return at the end.
                Guid myCrmUserGUID = new Guid (inNTPrincipalOrCrmGUID);
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282724848));
                }
                // The entity name passed to Retrieve is a fixed string; the record is looked up by
                // the parsed GUID with every column loaded.
                Microsoft.Xrm.Sdk.Entity myEntity = ManagedConnection.Instance.CrmCommunicator.Retrieve (dx.ars (-1282568251), myCrmUserGUID, new ColumnSet (true));
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282724653));
                }
                // The as-cast gives null when the returned entity is not of the SystemUser type,
                // and that case also falls through to returning the input.
                mySystemUser = myEntity as SystemUser;
                if (mySystemUser != null) {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282724729) + mySystemUser.DomainName);
                    }
                    // DomainName is returned as read, with no check for null or empty.
                    myRetVal = mySystemUser.DomainName;
                    return myRetVal;
                }				
            }
            catch (Exception) 
            {
            }

            if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg (dx.ars (-1282727047));
            }
            return inNTPrincipalOrCrmGUID;			
        }

        /// <summary>
        /// Two references count as equal when both resolve, through
        /// GetWindowsIdentityFromReference, to Windows identities whose user SIDs have the same
        /// string form. A null reference, or one for which no Windows identity can be built, gives
        /// false even when both names are spelled the same. RemoveDirectorySecurity also tries
        /// EqualSecurityIdentifiers, which needs no Windows identity.
        /// </summary>
        public static bool EqualIdentityReferences (IdentityReference inReferenceSource, IdentityReference inReferenceTarget) 
        {
            if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg (dx.ars (-1282727105));
            }
            WindowsIdentity mySourceIdentity = NTDirectorySecurity.GetWindowsIdentityFromReference (inReferenceSource);
            WindowsIdentity myTargetIdentity = NTDirectorySecurity.GetWindowsIdentityFromReference (inReferenceTarget);

            if ((mySourceIdentity != null) && (myTargetIdentity != null)) {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282726943) + mySourceIdentity.User.Value + dx.ars (-1282726962) + myTargetIdentity.User.Value);
                }
                // The SID strings are compared ordinally, so two different spellings of one
                // account, such as other casing or another name form, still match once both have
                // resolved.
                return mySourceIdentity.User.Value == myTargetIdentity.User.Value;
            }

            if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg (dx.ars (-1282726953));
            }
            return false;
        }

        /// <summary>
        /// Builds a Windows identity for the account named by the reference's Value, using the
        /// two-argument WindowsIdentity constructor with the NTAccount type name as the
        /// authentication-type string. If that throws, the name is rearranged around its first
        /// marker string and tried once more. A null reference, a second failure or a name without
        /// the marker all give null.
        /// </summary>
        public static WindowsIdentity GetWindowsIdentityFromReference (IdentityReference inReference) 
        {
            WindowsIdentity myRetVal;
            string myNTAccountKAPUTT;

            if (inReference == null) {
                return null;
            }

            try 	
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282727036) + inReference.Value);
                }
                myRetVal = null;
                try 	
                {
                    // The identity is only used by callers to read its user SID; it is not
                    // disposed here.
                    myRetVal = new WindowsIdentity (inReference.Value, typeof (NTAccount).ToString ());
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282727345));
                    }
                }
                catch 
                {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282727401));
                    }
                    myNTAccountKAPUTT = inReference.Value;
                    // The new name is the text after the first marker, then a second fixed string,
                    // then the text before the marker, so an input of the form A, marker, B
                    // becomes B, second string, A. Without the marker IndexOf returns -1, the
                    // first Substring gives the whole string, Substring(0, -1) throws, and the
                    // outer catch returns null.
                    myNTAccountKAPUTT = myNTAccountKAPUTT.Substring (myNTAccountKAPUTT.IndexOf (dx.ars (-1282656115)) + 1) + dx.ars (-1282656107) + myNTAccountKAPUTT.Substring (0, myNTAccountKAPUTT.IndexOf (dx.ars (-1282656115)));
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282727264) + myNTAccountKAPUTT);
                    }
                    // Wrapping the string in an NTAccount and reading Value back yields the same
                    // text; the NTAccount constructor only adds a throw for a null or empty name.
                    myRetVal = new WindowsIdentity ((new NTAccount (myNTAccountKAPUTT)).Value, typeof (NTAccount).ToString ());
					
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282727584) + myNTAccountKAPUTT);
                    }
                }
				
                return myRetVal;
            }
            catch 
            {
            }

            return null;
        }

        /// <summary>
        /// Returns an NTAccount for the principal when a Windows identity can be built from the
        /// name as given or from its rearranged form; the identity itself is only a probe and is
        /// dropped. If both attempts throw, it falls back to the same directory search as
        /// GetIdentityReferenceFromADGroup and returns the SID found there. No match, a failed
        /// search or any other exception gives null.
        /// </summary>
        public static IdentityReference GetIdentityReferenceFromADItemKAPUTT (string inADPrincipal) 
        {
            WindowsIdentity myWindowsIdentity;
            NTAccount myWkAccount = null;
            NTAccount myWkAccountKAPUTT = null;
            IdentityReference myRetVal;

            try 	
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282727642));
                }
                myWkAccount = null;
                try 	
                {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282727650));
                    }
					
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282727517));
                    }
                    // The NTAccount constructor throws for a null or empty name, which sends
                    // control straight to the directory-search fallback.
                    myWkAccount = new NTAccount (inADPrincipal);
                    myWkAccountKAPUTT = myWkAccount;
					
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282727810));
                    }
                    try	
                    {
                        // If this probe throws, the catch below rearranges the name as
                        // GetWindowsIdentityFromReference does and retries once; a second throw
                        // leaves this block for the catch that runs the directory search.
                        myWindowsIdentity = new WindowsIdentity (myWkAccountKAPUTT.Value, typeof (NTAccount).ToString ());
                    }
                    catch 
                    {
                        inADPrincipal = inADPrincipal.Substring (inADPrincipal.IndexOf (dx.ars (-1282656115)) + 1) + dx.ars (-1282656107) + inADPrincipal.Substring (0, inADPrincipal.IndexOf (dx.ars (-1282656115)));
                        myWkAccount = new NTAccount (inADPrincipal);
                        myWkAccountKAPUTT = myWkAccount;
                        myWindowsIdentity = new WindowsIdentity (myWkAccountKAPUTT.Value, typeof (NTAccount).ToString ());						
                    }
                    // When the retry was needed, the returned NTAccount carries the rearranged
                    // name, because both inADPrincipal and myWkAccount were replaced in the catch.
                    myRetVal = myWkAccount;
                    return myRetVal;
                }
                catch (Exception myException) 
                {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282727928) + myException.Message + Environment.NewLine + myException.StackTrace);
                    }
                    // The domain for the search comes from the process's current Windows identity,
                    // taken as the text of its Name before the first marker.
                    WindowsIdentity myCurrentUserWindowsIdentity = WindowsIdentity.GetCurrent ();
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282727774) + myCurrentUserWindowsIdentity.Name);
                    }
					
                    string myDomainWkString = null;
                    try	
                    {
                        // A Name without the marker makes Substring throw; the domain then stays
                        // null and the later ToLower call on it throws into the outermost catch,
                        // giving null.
                        myDomainWkString = myCurrentUserWindowsIdentity.Name.Substring (0, myCurrentUserWindowsIdentity.Name.IndexOf (dx.ars (-1282656115)));
                    }
                    catch 
                    {
                    }
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282727785) + myDomainWkString);
                    }
					
                    // The search root is a fixed prefix joined with that domain.
                    string mySearchText = dx.ars (-1282726054) + myDomainWkString;
                    DirectorySearcher mySearcher = new DirectorySearcher (mySearchText);
					
                    // Trimming runs in two steps: first everything from the second fixed string
                    // followed by the domain onward is cut, compared without case, then everything
                    // up to and including the first marker. An input A, marker, B, second string,
                    // domain is searched as just B.
                    if (inADPrincipal.ToLower ().IndexOf (dx.ars (-1282656107) + myDomainWkString.ToLower ()) > -1) {
                        inADPrincipal = inADPrincipal.Substring (0, inADPrincipal.ToLower ().IndexOf (dx.ars (-1282656107) + myDomainWkString.ToLower ()));
                    }
                    if (inADPrincipal.ToLower ().IndexOf (dx.ars (-1282656115)) > -1) {
                        inADPrincipal = inADPrincipal.Substring (inADPrincipal.ToLower ().IndexOf (dx.ars (-1282656115)) + 1);
                    }
					
                    // The value is escaped before it is put into the filter format, so characters
                    // such as '*' or '(' in a name are matched literally instead of changing the
                    // filter.
                    mySearcher.Filter = String.Format (dx.ars (-1282726101), NTDirectorySecurity.EscapeLdapFilterValue (inADPrincipal));
                    mySearcher.PropertiesToLoad.Add (dx.ars (-1282726125));
					
                    SearchResult myResult = null;
					
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282725909));
                    }
                    try	{
                        // FindOne returns only the first match, so other objects that also match
                        // are ignored, and it returns null when nothing matches.
                        myResult = mySearcher.FindOne ();
						
                        if (myResult == null) {
                            if (Debugger.DebuggingIsActive) {
                                ManagedConnection.Instance.DebugMsg (dx.ars (-1282725981));
                            }
                            return null;
                        }
                    }
                    catch (Exception mySearchException) 
                    {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282725987) + mySearchException.Message);
                        }
                        return null;
                    }
					
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282726365));
                    }
                    // The SID is read from the entry's properties as a byte array and decoded from
                    // offset 0; a missing property leaves null, and the SecurityIdentifier
                    // constructor then throws into the outer catch.
                    byte[] myADSID = (byte[])myResult.GetDirectoryEntry ().Properties [dx.ars (-1282726370)].Value;
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282726162));
                    }
                    SecurityIdentifier mySID = new SecurityIdentifier (myADSID, 0);
					
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282726226) + mySID.Value);
                    }
                    myRetVal = mySID;
                    return myRetVal;
                }
            }
            catch (Exception myMainException) 
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282726545) + myMainException.Message);
                }
            }

            if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg (dx.ars (-1282726620));
            }
            return null;
        }				

        /// <summary>
        /// Resolution order is a directory-search SID first, through
        /// GetIdentityReferenceFromADGroup, then an NTAccount built from the string. The NTAccount
        /// is returned without checking that the account exists, so a misspelled name still yields
        /// a non-null reference. When the search finds nothing, null comes back only if the
        /// NTAccount constructor rejects the string, as it does for null or empty.
        /// </summary>
        public static IdentityReference GetIdentityReferenceFromADItem (string inADPrincipal) 
        {
            IdentityReference myRetVal;
            IdentityReference myGroupRetVal;

            if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg (dx.ars (-1282726629) + inADPrincipal);
            }
            // Each call runs a fresh directory search; nothing is cached between calls.
            myGroupRetVal = NTDirectorySecurity.GetIdentityReferenceFromADGroup (inADPrincipal);
            if (myGroupRetVal == null) {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282726459));
                }
                try 	
                {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282726517));
                    }
                    try		
                    {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282726833));
                        }
                        // Building the NTAccount does not contact Windows, so an account that does
                        // not exist is only noticed when the reference is later translated or used
                        // in an ACL.
                        myRetVal = new NTAccount (inADPrincipal);
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282726657));
                        } 
                        return myRetVal;
                    }
                    catch (Exception myException) 
                    {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282726783) + myException.Message + Environment.NewLine + myException.StackTrace);
                        }
                    }
                }
                catch (Exception myMainException) 
                {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282720959) + myMainException.Message + Environment.NewLine + myMainException.StackTrace);
                    }
                }
            } else {
                myRetVal = myGroupRetVal;
                return myRetVal;
            }
            return null;				
        }				

        /// <summary>
        /// Looks a principal up in the directory of the current process's domain and returns its
        /// SID, or null when the search finds nothing, fails, or any step throws. The name is
        /// trimmed first so that several written forms of one account are searched as the same
        /// text. The filter format and the trimming are the same as in CheckUserInGroup and
        /// GetIdentityReferenceFromADItemKAPUTT, so all three match the same kinds of objects.
        /// AddDirectorySecurity and TakeDirectoryOwnerShip use a SID found here in preference to
        /// the plain name.
        /// </summary>
        public static IdentityReference GetIdentityReferenceFromADGroup (string inADPrincipal) 
        {
            WindowsIdentity myCurrentUserWindowsIdentity;
            string myDomainWkString;
            IdentityReference myRetVal;

            try 	
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282721018));
                }
                myCurrentUserWindowsIdentity = WindowsIdentity.GetCurrent ();
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282720829) + myCurrentUserWindowsIdentity.Name);
                }
                myDomainWkString = null;
                try	
                {
                    // With no marker in the current identity's Name, Substring throws, the empty
                    // catch leaves the domain null, and the ToLower call on it below throws into
                    // the outer catch, giving null.
                    myDomainWkString = myCurrentUserWindowsIdentity.Name.Substring (0, myCurrentUserWindowsIdentity.Name.IndexOf (dx.ars (-1282656115)));
                }
                catch 
                {
                }
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282720843) + myDomainWkString);
                }
				
                string mySearchText  = dx.ars (-1282726054) + myDomainWkString;
                DirectorySearcher mySearcher = new DirectorySearcher (mySearchText);
				
                // Same two-step trimming as in GetIdentityReferenceFromADItemKAPUTT: the second
                // fixed string plus domain and everything after it is cut, then everything up to
                // and including the first marker, so A, marker, B, second string, domain becomes
                // B. A null principal throws here and ends in null.
                if (inADPrincipal.ToLower ().IndexOf (dx.ars (-1282656107) + myDomainWkString.ToLower ()) > -1) {
                    inADPrincipal = inADPrincipal.Substring (0, inADPrincipal.ToLower ().IndexOf (dx.ars (-1282656107) + myDomainWkString.ToLower ()));
                }
                if (inADPrincipal.ToLower ().IndexOf (dx.ars (-1282656115)) > -1) {
                    inADPrincipal = inADPrincipal.Substring (inADPrincipal.ToLower ().IndexOf (dx.ars (-1282656115)) + 1);
                }
				
                // Escaping keeps filter characters in the name from altering the search.
                mySearcher.Filter = String.Format (dx.ars (-1282726101), NTDirectorySecurity.EscapeLdapFilterValue (inADPrincipal));
                mySearcher.PropertiesToLoad.Add (dx.ars (-1282726125));
				
                SearchResult myResult = null;
				
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282721159));
                }
                try	
                {
                    // A search with no match and a search that throws both end in null; only the
                    // debug message tells them apart.
                    myResult = mySearcher.FindOne ();
					
                    if (myResult == null) {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282721226));
                        }
                        return null;
                    }
                }
                catch (Exception mySearchException) 
                {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282721039) + mySearchException.Message);
                    }
                    return null;
                }

                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282721100));
                }
                // A missing SID property leaves null here, and the SecurityIdentifier constructor
                // then throws into the outer catch.
                byte[] myADSID = (byte[])myResult.GetDirectoryEntry ().Properties [dx.ars (-1282726370)].Value;
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282721424));
                }
                SecurityIdentifier mySID = new SecurityIdentifier (myADSID, 0);
				
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282721487) + mySID.Value);
                }
                myRetVal = mySID;
				
                return myRetVal;
            }
            catch (Exception myException) 
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282721289) + myException.Message);
                }
            }

            if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg (dx.ars (-1282721363));
            }
            return null;
        }

        /// <summary>
        /// True only when the container is found by directory search and its SID is among the group
        /// SIDs of a Windows identity built for the member. A null or empty container, no match, a
        /// failed search, or a member for which no Windows identity can be built all give false.
        /// Membership is read from the member's token groups, so a nested group counts whenever
        /// Windows lists it in the token. Each call runs one directory search and builds one
        /// identity.
        /// </summary>
        public static bool CheckUserInGroup (string inADPrincipalContainer, string inADPrincipalMember) 
        {
            WindowsIdentity myCurrentUserWindowsIdentity;
            string myDomainWkString;
            bool myRetVal;

            try 	
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282721695));
                }
                // A null or empty container skips all the work and reaches the final return false.
                if (String.IsNullOrEmpty (inADPrincipalContainer) == false) 
                {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282721713));
                    }
                    // The domain is taken from the current identity's Name as in
                    // GetIdentityReferenceFromADGroup; if the Name has no marker the domain stays
                    // null and the ToLower call below throws into the outer catch.
                    myCurrentUserWindowsIdentity = WindowsIdentity.GetCurrent ();
                    myDomainWkString = null;
                    try	
                    {
                        myDomainWkString = myCurrentUserWindowsIdentity.Name.Substring (0, myCurrentUserWindowsIdentity.Name.IndexOf (dx.ars (-1282656115)));
                    }
                    catch 
                    {
                    }
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282721776) + myDomainWkString);
                    }
					
                    string mySearchText  = dx.ars (-1282726054) + myDomainWkString;
                    DirectorySearcher mySearcher = new DirectorySearcher (mySearchText);
					
                    // The container name is trimmed in the same two steps as in
                    // GetIdentityReferenceFromADGroup before it goes into the filter.
                    if (inADPrincipalContainer.ToLower ().IndexOf (dx.ars (-1282656107) + myDomainWkString.ToLower ()) > -1) {
                        inADPrincipalContainer = inADPrincipalContainer.Substring (0, inADPrincipalContainer.ToLower ().IndexOf (dx.ars (-1282656107) + myDomainWkString.ToLower ()));
                    }
                    if (inADPrincipalContainer.ToLower ().IndexOf (dx.ars (-1282656115)) > -1) {
                        inADPrincipalContainer = inADPrincipalContainer.Substring (inADPrincipalContainer.ToLower ().IndexOf (dx.ars (-1282656115)) + 1);
                    }
					
                    mySearcher.Filter = String.Format (dx.ars (-1282726101), NTDirectorySecurity.EscapeLdapFilterValue (inADPrincipalContainer));
                    mySearcher.PropertiesToLoad.Add (dx.ars (-1282726125));
					
                    SearchResult myResult = null;
					
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282721595));
                    }
                    try	
                    {
                        myResult = mySearcher.FindOne ();
						
                        if (myResult == null) {
                            if (Debugger.DebuggingIsActive) {
                                ManagedConnection.Instance.DebugMsg (dx.ars (-1282721613));
                            }
                            myRetVal = false;
                            return myRetVal;
                        }
                    }
                    catch (Exception myException) 
                    {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282719901) + myException.Message);
                        }
                        myRetVal = false;
                        return myRetVal;
                    }

                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282719913));
                    }
                    // A missing SID property leaves null, the SecurityIdentifier constructor
                    // throws, and the outer catch returns false.
                    byte[] myADSID = (byte[])myResult.GetDirectoryEntry ().Properties [dx.ars (-1282726370)].Value;
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282720000));
                    }
                    SecurityIdentifier myGroupSID = new SecurityIdentifier (myADSID, 0);
					
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282719754));
                    }
                    // The NTAccount constructor throws for a null or empty member, which also ends
                    // in the outer catch and false.
                    NTAccount myAccount = new NTAccount (inADPrincipalMember);
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282719824));
                    }
                    try	
                    {
                        WindowsIdentity myUserIdentity = null;
                        try		
                        {
                            // On failure the member name is rearranged around its first marker and
                            // tried once more, as in GetWindowsIdentityFromReference; a second
                            // failure or a name without the marker ends in the empty catch and
                            // false.
                            myUserIdentity = new WindowsIdentity (myAccount.Value, typeof (NTAccount).ToString ());
                        }
                        catch 
                        {
                            inADPrincipalMember = inADPrincipalMember.Substring (inADPrincipalMember.IndexOf (dx.ars (-1282656115)) + 1) + dx.ars (-1282656107) + inADPrincipalMember.Substring (0, inADPrincipalMember.IndexOf (dx.ars (-1282656115)));
                            myAccount = new NTAccount (inADPrincipalMember);
                            myUserIdentity = new WindowsIdentity (myAccount.Value, typeof (NTAccount).ToString ());
                        }
						
                        // Groups holds the token's group SIDs, and each is compared to the
                        // container SID as an ordinal string.
                        foreach (IdentityReference myCheckPrincipal in myUserIdentity.Groups) {
                            if (myGroupSID.Value == myCheckPrincipal.Value) {
                                myRetVal = true;
                                return myRetVal;
                            }
                        }
                    }
                    catch 
                    {
                    }
					
                    myRetVal = false;
                    return myRetVal;
                }
            }
            catch (Exception myMainException) 
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282720144) + myMainException.Message);
                }
            }

            if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg (dx.ars (-1282720161));
            }
            return false;
        }

        /// <summary>
        /// Works depth first: each subdirectory is processed by a recursive call before this
        /// directory's own rules. For this directory, every rule read by
        /// GetDirectoryAceInformation, inherited ones included, is passed to
        /// RemoveDirectorySecurity, which keeps it only when it matches inExceptADPrincipalMember.
        /// Failures in a subdirectory or on a single rule are logged and skipped, and the result is
        /// true whenever the directory exists, whatever was actually removed; a missing directory
        /// gives false.
        /// </summary>
        public static bool RemoveAllAccess (string inDirectoryName, string inExceptADPrincipalMember) 
        {
            int myI;
            DirectoryInfo[] myDirectoriesWkArray;
            bool myRetVal;

            try 	
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282720256));
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282720029) + inDirectoryName);
                }
                if (Directory.Exists (inDirectoryName)) 
                {
                    DirectoryInfo myParentDirectoryInfo = new DirectoryInfo (inDirectoryName);
                    DirectoryInfo myDirectoryInfo = myParentDirectoryInfo;
                    try 
                    {
                        // Recursive results are ignored, so one subdirectory that fails does not
                        // stop the rest of the tree; if listing the subdirectories throws, they
                        // are all skipped but this directory's rules are still processed.
                        myDirectoriesWkArray = myDirectoryInfo.GetDirectories ();
                        for (myI = 0; myI < myDirectoriesWkArray.Length; myI++) {
                            NTDirectorySecurity.RemoveAllAccess (myDirectoriesWkArray [myI].FullName, inExceptADPrincipalMember);
                        }
                    }
                    catch (Exception myException) 
                    {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282720059) + myException.Message);
                        }
                    }
                    try 
                    {
                        // The rule list is read once up front, while each RemoveDirectorySecurity
                        // call re-reads and rewrites the ACL and repeats the CRM lookup and
                        // directory search for the excepted principal, so a directory with n rules
                        // costs n of each.
                        List<FileSystemAccessRule> myRules = NTDirectorySecurity.GetDirectoryAceInformation (inDirectoryName);
                        foreach (FileSystemAccessRule myRule in myRules) {
                            NTDirectorySecurity.RemoveDirectorySecurity (inDirectoryName, myRule, inExceptADPrincipalMember);
                        }
                    }
                    catch (Exception myException) 
                    {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282720066) + myException.Message);
                        }
                    }
                    myRetVal = true;
                    return myRetVal;
                }

                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282720395) + inDirectoryName);
                }
                return false;
            }
            catch (Exception myMainException) 
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282720450) + myMainException.Message);
                    if (myMainException.InnerException != null) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282720487) + myMainException.InnerException.Message);
                    }
                }
                Debugger.UserDebugger.LastException = myMainException;

                return false;
            }
        }

        /// <summary>
        /// True when some Allow rule with full-control rights on the directory names the principal
        /// itself, or names a group the principal belongs to. A Deny rule for such a group gives
        /// false. A missing directory, no match, or an unresolved principal all give false.
        /// </summary>
        public static bool UserHasFullControl (string inADPrincipalOrCrmGUID, string inDirectoryName) 
        {
            IdentityReference myUser;
            FileSystemAccessRule myWkEntry;
            bool myRetVal;

            try 	
            {
				
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282720264));
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282720290) + inDirectoryName);
                }
                if (Directory.Exists (inDirectoryName)) 
                {
                    DirectoryInfo myDirectoryInfo = new DirectoryInfo (inDirectoryName);
					
                    // A CRM user GUID becomes the user's domain name here; any other string passes
                    // through unchanged.
                    inADPrincipalOrCrmGUID = NTDirectorySecurity.GetNTPrincipalFromIdentifiers (inADPrincipalOrCrmGUID);
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282720377) + inADPrincipalOrCrmGUID);
                    }
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282720694));
                    }
                    // With a null reference every rule below is skipped and the method ends in
                    // false.
                    myUser = NTDirectorySecurity.GetIdentityReferenceFromADItem (inADPrincipalOrCrmGUID);
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282720720) + myUser.Value);
                    }

                    try 	
                    {
                        // Rules arrive in ACL order and the first rule that decides ends the loop.
                        // With an Allow full-control rule naming the user placed before a Deny
                        // rule naming one of the user's groups, the result is true without
                        // reaching the Deny rule; with the two in the opposite order the result is
                        // false.
                        foreach (FileSystemAccessRule myEntry in NTDirectorySecurity.GetDirectoryAceInformation (inDirectoryName)) {
                            myWkEntry = myEntry;
                            if (Debugger.DebuggingIsActive) {
                                ManagedConnection.Instance.DebugMsg (dx.ars (-1282720740));
                            }
                            if (myUser != null) {
                                if (Debugger.DebuggingIsActive) {
                                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282720551));
                                }
                                // A rule counts here only when it is an Allow rule with full
                                // control. The group check below returns false for a Deny rule.
                                if (NTDirectorySecurity.EqualIdentityReferences (myUser, myWkEntry.IdentityReference) && myWkEntry.AccessControlType == AccessControlType.Allow && (myWkEntry.FileSystemRights & FileSystemRights.FullControl) == FileSystemRights.FullControl) {
                                    myRetVal = true;
                                    return myRetVal;
                                }
                                if (Debugger.DebuggingIsActive) {
                                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282720614));
                                }
                                // Deny rules and full-control rules are tried as groups, so each
                                // such rule with no direct match costs one directory search and
                                // one identity lookup.
                                if ((myWkEntry.AccessControlType == AccessControlType.Deny || (myWkEntry.FileSystemRights & FileSystemRights.FullControl) == FileSystemRights.FullControl) && NTDirectorySecurity.CheckUserInGroup (myWkEntry.IdentityReference.Value, myUser.Value)) 
                                {
                                    if (Debugger.DebuggingIsActive) {
                                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282720720) + myUser.Value + dx.ars (-1282722995) + myWkEntry.IdentityReference.Value);
                                    }
                                    myRetVal = myWkEntry.AccessControlType == AccessControlType.Allow;
                                    return myRetVal;
                                }
                                if (Debugger.DebuggingIsActive) {
                                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282723032));
                                }
                            }
                        }
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282722843));
                        }
                    }
                    catch (Exception mySecurityAccessRuleException) 
                    {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282722849) + mySecurityAccessRuleException.Message);
                        }
                    }
                } else {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282722919) + inDirectoryName);
                    }
                }
            }
            catch (Exception myMainException) 
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282723295) + myMainException.Message);
                    if (myMainException.InnerException != null) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282723321) + myMainException.InnerException.Message);
                    }
                }
                Debugger.UserDebugger.LastException = myMainException;

                return false;
            }
            // Reached when the directory is missing, no rule decided, or the rule loop threw.
            return false;
        }

        /// <summary>
        /// Returns the directory's explicit and inherited access rules, with identities as
        /// NTAccount, in the order the ACL yields them. A missing directory gives an empty list. An
        /// exception gives whatever was collected before it, which may also be empty, and is stored
        /// in LastException, so an empty result does not tell a missing directory from a failed
        /// read.
        /// </summary>
        public static List<FileSystemAccessRule> GetDirectoryAceInformation (string inDirectoryName) 
        {
            List<FileSystemAccessRule> myRetVal = new List<FileSystemAccessRule> ();

            try 	
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282723099));
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282723110) + inDirectoryName);
                }

                if (Directory.Exists (inDirectoryName)) {
                    // GetAccessRules(true, true, …) returns explicit and inherited rules together,
                    // and the typeof(NTAccount) argument asks for the identities as account names
                    // rather than SIDs.
                    foreach (FileSystemAccessRule myRule in Directory.GetAccessControl (inDirectoryName).GetAccessRules (true, true, typeof (NTAccount))) {
                        myRetVal.Add (myRule);
                    }
                } else {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282723189) + inDirectoryName);
                    }
                }
                return myRetVal;
            }
            catch (Exception myException) 
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282723493) + myException.Message);
                    if (myException.InnerException != null) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282723583) + myException.InnerException.Message);
                    }
                }
                Debugger.UserDebugger.LastException = myException;
            }

            return myRetVal;
        }

        /// <summary>
        /// Adds the same Allow rule twice through AddDirectorySecurity, differing only in
        /// propagation. NoPropagateInherit makes the first rule apply to this directory and be
        /// inherited one level down; InheritOnly makes the second skip this directory and be
        /// inherited by everything below. The second call runs only when the first returns true,
        /// which AddDirectorySecurity reports whenever the directory exists and nothing reached its
        /// outer catch, even when writing some ACL failed. Each call walks the whole tree, so the
        /// tree is walked twice.
        /// </summary>
        public static bool GrantReadAccess (string inDirectoryName, string inADPrincipalOrCrmGUID) 
        {
			
            if (NTDirectorySecurity.AddDirectorySecurity (inDirectoryName, inADPrincipalOrCrmGUID, FileSystemRights.ReadAndExecute, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow) == true) {
				
                return NTDirectorySecurity.AddDirectorySecurity (inDirectoryName, inADPrincipalOrCrmGUID, FileSystemRights.ReadAndExecute, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
            }
            else 
            {
                return false;
            }
        }

        /// <summary>
        /// The rights cover reading and writing data, appending, extended attributes, execute or
        /// traverse, attributes and reading permissions; delete, change-permissions and
        /// take-ownership rights are not included. The two calls follow the same NoPropagateInherit
        /// then InheritOnly pattern as GrantReadAccess.
        /// </summary>
        public static bool GrantReadWriteAccess (string inDirectoryName, string inADPrincipalOrCrmGUID) 
        {		  
            if (NTDirectorySecurity.AddDirectorySecurity (inDirectoryName, inADPrincipalOrCrmGUID, FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ExecuteFile | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.ReadPermissions, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow) == true) {
                return NTDirectorySecurity.AddDirectorySecurity (inDirectoryName, inADPrincipalOrCrmGUID, FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ExecuteFile | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.ReadPermissions, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
            } else {
                return false;
            }
        }

        /// <summary>
        /// Same two-call pattern as GrantReadAccess with Modify rights; the second call runs only
        /// when the first reports true.
        /// </summary>
        public static bool GrantModifyAccess (string inDirectoryName, string inADPrincipalOrCrmGUID) 
        {
            if (NTDirectorySecurity.AddDirectorySecurity (inDirectoryName, inADPrincipalOrCrmGUID, FileSystemRights.Modify, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow) == true) {
				
                return NTDirectorySecurity.AddDirectorySecurity (inDirectoryName, inADPrincipalOrCrmGUID, FileSystemRights.Modify, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
            } else {
                return false;
            }
        }

        /// <summary>
        /// Same two-call pattern with FullControl; InitiateDirectory calls this at its start and
        /// end, and for the backup principal.
        /// </summary>
        public static bool GrantFullControl (string inDirectoryName, string inADPrincipalOrCrmGUID) 
        {
            if (NTDirectorySecurity.AddDirectorySecurity (inDirectoryName, inADPrincipalOrCrmGUID, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow) == true) {
				
                return NTDirectorySecurity.AddDirectorySecurity (inDirectoryName, inADPrincipalOrCrmGUID, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
            } else {
                return false;
            }
        }

        /// <summary>
        /// Adds one access rule for the principal on the directory, an explicit rule on each file
        /// directly inside it, and, through recursion, the same on every subdirectory below. The
        /// principal is mapped from a CRM GUID if needed and then looked up by directory search; a
        /// SID found there is the rule's identity, otherwise the name string itself. Returns true
        /// once the directory exists and the walk is finished, even when writing the directory's
        /// own ACL, a file's ACL or a subdirectory failed, since those failures are only logged. A
        /// missing directory gives false, and an exception outside the inner catches gives false
        /// and is stored in LastException.
        /// </summary>
        public static bool AddDirectorySecurity (string inDirectoryName, string inADPrincipalOrCrmGUID, FileSystemRights inRights, InheritanceFlags inInheritance, PropagationFlags inPropagation, AccessControlType inControlType) 
        {
            int myI;
            DirectoryInfo myDirectoryInfo;
            IdentityReference myGroupSID;
            DirectorySecurity myDirectorySecurity;
            FileInfo myFileInfoWkItem;
            FileSecurity myFileSecurity;
            FileInfo[] myFileInfoWkArray;
            DirectoryInfo[] myDirectoryInfoWkArray;
            DirectoryInfo myDirectoryInfoEntry;

            try 	
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282723345));
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282723366) + inDirectoryName);
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282723455) + inADPrincipalOrCrmGUID);
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282723739) + inRights.ToString ());
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282723761) + inInheritance.ToString ());
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282723782) + inPropagation.ToString ());
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282723615) + inControlType.ToString ());
                }
                inADPrincipalOrCrmGUID = NTDirectorySecurity.GetNTPrincipalFromIdentifiers (inADPrincipalOrCrmGUID);
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282723636) + inADPrincipalOrCrmGUID);
                }
                if (Directory.Exists (inDirectoryName)) {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282723695));
                    }
                    myDirectoryInfo = new DirectoryInfo (inDirectoryName);
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282721969));
                    }
                    myDirectorySecurity = myDirectoryInfo.GetAccessControl ();
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282722038));
                    }
                    // Each directory level runs its own directory search for the principal.
                    myGroupSID = NTDirectorySecurity.GetIdentityReferenceFromADGroup (inADPrincipalOrCrmGUID);
                    if (myGroupSID == null) {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282721826));
                        }
                        // The string overload of the rule constructor wraps the name in an
                        // NTAccount, so a null or empty name throws here and ends in the outer
                        // catch.
                        myDirectorySecurity.AddAccessRule (new FileSystemAccessRule (inADPrincipalOrCrmGUID, inRights, inInheritance, inPropagation, inControlType));
                    } else {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282722189) + myGroupSID.Value);
                        }
                        myDirectorySecurity.AddAccessRule (new FileSystemAccessRule (myGroupSID, inRights, inInheritance, inPropagation, inControlType));
                    }
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282722252));
                    }
                    try 
                    {
                        // If writing fails, the failure is logged and the walk still goes on to
                        // files and subdirectories, so the method can return true while this
                        // directory's ACL is unchanged.
                        myDirectoryInfo.SetAccessControl (myDirectorySecurity);
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282722072));
                        }
                    }
                    catch (Exception mySetAccessControlException) 
                    {
                        myDirectoryInfo = new DirectoryInfo (inDirectoryName);
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282722130) + mySetAccessControlException.Message);
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282722459));
                        }
                    }

                    try 	
                    {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282722558));
                        }
                        // Only files directly in this directory are handled here; files deeper
                        // down are reached through the recursive call for each subdirectory.
                        myFileInfoWkArray = myDirectoryInfo.GetFiles ();
						
                        for (myI = 0; myI < myFileInfoWkArray.Length; myI++) {
                            myFileInfoWkItem = myFileInfoWkArray [myI];

                            try 		
                            {
                                if (Debugger.DebuggingIsActive) {
                                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282722326) + myFileInfoWkItem.FullName);
                                }
                                myFileSecurity = File.GetAccessControl (myFileInfoWkItem.FullName);
                                if (Debugger.DebuggingIsActive) {
                                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282722346));
                                }
								
                                if (myGroupSID == null) {
                                    if (Debugger.DebuggingIsActive) {
                                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282722421));
                                    }
                                    // File rules take no inheritance or propagation flags, so only
                                    // the rights and the Allow or Deny type carry over to files.
                                    myFileSecurity.AddAccessRule (new FileSystemAccessRule (inADPrincipalOrCrmGUID, inRights, inControlType));
                                } else {
                                    if (Debugger.DebuggingIsActive) {
                                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282722421));
                                    }
                                    myFileSecurity.AddAccessRule (new FileSystemAccessRule (myGroupSID, inRights, inControlType));
                                }
                                if (Debugger.DebuggingIsActive) {
                                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282722699));
                                }
                                // Each file is read and written on its own, so a failure skips
                                // that file only.
                                myFileInfoWkItem.SetAccessControl (myFileSecurity);
                            }
                            catch (Exception myFileException) 
                            {
                                if (Debugger.DebuggingIsActive) {
                                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282722767) + myFileException.Message);
                                }
                            }
                        }
                    }
                    catch (Exception myFileException) 
                    {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282722767) + myFileException.Message);
                        }
                    }
                    try 	
                    {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282722576));
                        }
                        myDirectoryInfoWkArray = myDirectoryInfo.GetDirectories ();
                        for (myI = 0; myI < myDirectoryInfoWkArray.Length; myI++) {
                            myDirectoryInfoEntry = myDirectoryInfoWkArray [myI];
                            if (Debugger.DebuggingIsActive) {
                                ManagedConnection.Instance.DebugMsg (dx.ars (-1282722648) + myDirectoryInfoEntry.FullName);
                            }

                            // The principal passed down is the already mapped name, so the CRM
                            // lookup in the recursive call just passes it through, but the
                            // directory search runs again at every level; the recursive result is
                            // ignored.
                            NTDirectorySecurity.AddDirectorySecurity (myDirectoryInfoEntry.FullName, inADPrincipalOrCrmGUID, inRights, inInheritance, inPropagation, inControlType);
                        }
                    }
                    catch (Exception myDirectoryException) 
                    {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282722660) + myDirectoryException.Message);
                        }
                    }
                    // True here means the directory existed and the walk finished, not that every
                    // ACL write succeeded.
                    return true;
                } else {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282733224) + inDirectoryName);
                    }
                }
            }
            catch (Exception myMainException) 
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282733082) + myMainException.Message);
                    if (myMainException.InnerException != null) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282733110) + myMainException.InnerException.Message);
                    }
                }
                Debugger.UserDebugger.LastException = myMainException;

                return false;
            }
            return false;
        }
		
        /// <summary>
        /// Removes one rule, read earlier, from the directory unless its identity matches the
        /// excepted principal, which is mapped and resolved again on every call. On removal,
        /// RemoveAccessRule takes away the rule's rights and RemoveAccessRuleAll then drops every
        /// rule of the same type, Allow or Deny, for that identity, so all of that identity's rules
        /// of that type go, not only the one passed in. Returns true when the directory exists,
        /// whether or not anything was removed; false for a missing directory or an exception,
        /// which is stored in LastException.
        /// </summary>
        public static bool RemoveDirectorySecurity (string inDirectoryName, FileSystemAccessRule inAccessRule, string inExceptADPrincipalMember) 
        {
            DirectoryInfo myDirectoryInfo;
            IdentityReference myWkExceptIdentityReference;

            try 	
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282733138));
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282733157) + inDirectoryName);
                }
                inExceptADPrincipalMember = NTDirectorySecurity.GetNTPrincipalFromIdentifiers (inExceptADPrincipalMember);
                // If the excepted principal matches the rule neither through a Windows identity
                // nor through its SID, the comparison below is false, and the rule is removed.
                myWkExceptIdentityReference = NTDirectorySecurity.GetIdentityReferenceFromADItem (inExceptADPrincipalMember);
                if (Directory.Exists (inDirectoryName)) {
                    myDirectoryInfo = new DirectoryInfo (inDirectoryName);
                    DirectorySecurity myDirectorySecurity = myDirectoryInfo.GetAccessControl ();
                    // The second test compares SIDs after Translate, which needs no Windows
                    // identity and so can match group names and SIDs for which the first test
                    // cannot build one.
                    if (NTDirectorySecurity.EqualIdentityReferences (inAccessRule.IdentityReference, myWkExceptIdentityReference) || NTDirectorySecurity.EqualSecurityIdentifiers (inAccessRule.IdentityReference, myWkExceptIdentityReference)) 
                    {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282733499));
                        }
                    } else {
                        myDirectorySecurity.RemoveAccessRule (inAccessRule);
                        myDirectorySecurity.RemoveAccessRuleAll (inAccessRule);
                        // Writing right after the removals means one call to this method makes one
                        // ACL write; the caller's loop makes one per rule.
                        myDirectoryInfo.SetAccessControl (myDirectorySecurity);
                    }
                    return true;
                } else {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282733556) + inDirectoryName);
                    }
                }
            }
            catch (Exception myMainException) 
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282733351) + myMainException.Message);
                    if (myMainException.InnerException != null) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282733440) + myMainException.InnerException.Message);
                    }
                }
                Debugger.UserDebugger.LastException = myMainException;

                return false;
            }
            return false;
        }

        /// <summary>
        /// Removes the given rights of the given type for one principal from this directory only;
        /// files and subdirectories are untouched. The principal is mapped from a CRM GUID if
        /// needed and resolved through GetIdentityReferenceFromADItem, so a SID found by directory
        /// search is used when there is one, otherwise an NTAccount from the name. Returns true
        /// when the directory exists and the write succeeds; false for a missing directory or an
        /// exception, which is stored in LastException.
        /// </summary>
        public static bool RemoveDirectorySecurity (string inDirectoryName, string inADPrincipalOrCrmGUID, FileSystemRights inRights, AccessControlType inControlType) 
        {
            DirectoryInfo myDirectoryInfo;
            DirectorySecurity myDirectorySecurity;
            IdentityReference myGroupSID;

            try 	
            {
                inADPrincipalOrCrmGUID = NTDirectorySecurity.GetNTPrincipalFromIdentifiers (inADPrincipalOrCrmGUID);
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282733138));
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282733157) + inDirectoryName);
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282733717) + inADPrincipalOrCrmGUID);
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282733742) + inRights.ToString ());
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282733765) + inControlType.ToString ());
                }
                if (Directory.Exists (inDirectoryName)) {
                    myDirectoryInfo = new DirectoryInfo (inDirectoryName);
                    myDirectorySecurity = myDirectoryInfo.GetAccessControl ();
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282733595));
                    }
                    myGroupSID = NTDirectorySecurity.GetIdentityReferenceFromADItem (inADPrincipalOrCrmGUID);
                    if (myGroupSID == null) {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282733636));
                        }
                        myDirectorySecurity.RemoveAccessRule (new FileSystemAccessRule (inADPrincipalOrCrmGUID, inRights, inControlType));
                    } else {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282733996) + myGroupSID.Value);
                        }
                        myDirectorySecurity.RemoveAccessRule (new FileSystemAccessRule (myGroupSID, inRights, inControlType));
                    }
                    // The modified security object is written back in one call; nothing changes on
                    // disk before this point.
                    myDirectoryInfo.SetAccessControl (myDirectorySecurity);
                    return true;
                } else {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282733556) + inDirectoryName);
                    }
                }
            }
            catch (Exception myMainException) 
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282733351) + myMainException.Message);
                    if (myMainException.InnerException != null) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282733440) + myMainException.InnerException.Message);
                    }
                }
                Debugger.UserDebugger.LastException = myMainException;

                return false;
            }
            return false;
        }

        /// <summary>
        /// Turns inheritance back on for this one directory. SetAccessRuleProtection(false, …)
        /// clears protection, and the second argument has no effect while protection is off.
        /// Explicit rules stay, and rules inherited from the parent apply again once the ACL is
        /// written. Returns false for a missing directory or an exception, which is stored in
        /// LastException.
        /// </summary>
        public static bool EnableInheritablePermissons (string inDirectoryName) 
        {
            DirectorySecurity myDirectorySecurity;

            try 	
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282734052));
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282733868) + inDirectoryName);
                }
                if (Directory.Exists (inDirectoryName)) 
                {
                    DirectoryInfo myDirectoryInfo = new DirectoryInfo (inDirectoryName);
                    DirectorySecurity myWkDirectorySecurity = myDirectoryInfo.GetAccessControl ();
                    myDirectorySecurity = myWkDirectorySecurity;
                    myDirectorySecurity.SetAccessRuleProtection (false, true);

                    myDirectoryInfo.SetAccessControl (myDirectorySecurity);
                    return true;
                }

                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282733942) + inDirectoryName);
                }
            }
            catch (Exception myMainException) 
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282732197) + myMainException.Message);
                    if (myMainException.InnerException != null) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282732282) + myMainException.InnerException.Message);
                    }
                }
                Debugger.UserDebugger.LastException = myMainException;

                return false;
            }
            return false;
        }

        /// <summary>
        /// Turns off inheritance on the directory and discards the inherited rules, leaving only
        /// its explicit ones. With inheritOnSubItems true, each immediate subdirectory is then
        /// switched back to inheriting through EnableInheritablePermissons, so it takes rules from
        /// this directory instead of from above it; deeper levels are not touched by this method.
        /// The result is the AND of those child results, true when there are none or
        /// inheritOnSubItems is false, and false for a missing directory or an exception.
        /// </summary>
        public static bool RemoveInheritablePermissons (string inDirectoryName, bool inheritOnSubItems) 
        {
            DirectoryInfo myDirectoryInfo;
            DirectorySecurity myDirectorySecurity;
            DirectoryInfo[] myDirectoryInfoEntries = null;

            try 	
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282732051));
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282732123) + inDirectoryName);
                }
                if (Directory.Exists (inDirectoryName)) {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282732133));
                    }
                    DirectoryInfo myParentDirectoryInfo = new DirectoryInfo (inDirectoryName);
                    myDirectoryInfo = myParentDirectoryInfo;
                    DirectorySecurity myWkDirectorySecurity = myDirectoryInfo.GetAccessControl ();
                    myDirectorySecurity = myWkDirectorySecurity;
                    myDirectoryInfoEntries = null;
                    if (inheritOnSubItems) {
                        // The subdirectory list is read before the parent's ACL is changed, so if
                        // listing throws, nothing has been modified yet and the result is false.
                        DirectoryInfo[] myWkDirectoryInfoEntries = myDirectoryInfo.GetDirectories ();
                        myDirectoryInfoEntries = myWkDirectoryInfoEntries;
                    }

                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282732462));
                    }
                    // With false as the second argument, inherited entries are dropped rather than
                    // copied as explicit ones, so a directory whose rules were all inherited is
                    // left with no access rules at all.
                    myDirectorySecurity.SetAccessRuleProtection (true, false);

                    myDirectoryInfo.SetAccessControl(myDirectorySecurity);
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282732526) + inheritOnSubItems.ToString ());
                    }

                    Boolean myErrCounter = true;
                    if (myDirectoryInfoEntries != null) {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282732332) + myDirectoryInfoEntries.Length);
                        }
                        foreach (DirectoryInfo myDirectoryInfoSubItem in myDirectoryInfoEntries) {
                            if (Debugger.DebuggingIsActive) {
                                ManagedConnection.Instance.DebugMsg (dx.ars (-1282732408) + myDirectoryInfoSubItem.FullName);
                            }
                            // The &= on a Boolean keeps looping after a failure, so every child is
                            // tried and one failing child makes the whole result false.
                            myErrCounter &= NTDirectorySecurity.EnableInheritablePermissons (myDirectoryInfoSubItem.FullName);
                        }
                    }
                    return myErrCounter;
                }

                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282732723) + inDirectoryName);
                }
            }
            catch (Exception myMainException) 
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282732574) + myMainException.Message);
                    if (myMainException.InnerException != null) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282732599) + myMainException.InnerException.Message);
                    }
                }
                Debugger.UserDebugger.LastException = myMainException;

                return false;
            }
            return false;
        }

        /// <summary>
        /// Sets the owner of the directory, of each file directly in it, and through recursion of
        /// every subdirectory below. The owner is the SID found by directory search when there is
        /// one, otherwise an NTAccount from the name. File failures are skipped silently and
        /// subdirectory results are ignored. Subdirectories are handled before this directory's own
        /// ACL is written, so an exception while listing them ends in false with this directory's
        /// owner unchanged, after which the exception is stored in LastException.
        /// </summary>
        public static bool TakeDirectoryOwnerShip (string inDirectoryName, string inADPrincipalOrCrmGUID) 
        {
            DirectoryInfo myDirectoryInfo;
            IdentityReference myGroupSID;
            DirectorySecurity myDirectorySecurity;
            NTAccount myAccount;
			
			
            try 	
            {
                inADPrincipalOrCrmGUID = NTDirectorySecurity.GetNTPrincipalFromIdentifiers (inADPrincipalOrCrmGUID);
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282732620));
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282732959) + inDirectoryName);
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282732974) + inADPrincipalOrCrmGUID);
                }
                if (Directory.Exists (inDirectoryName)) {
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282733004));
                    }
                    myDirectoryInfo = new DirectoryInfo (inDirectoryName);
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282732816));
                    }
                    myDirectorySecurity = myDirectoryInfo.GetAccessControl ();
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282732883));
                    }
                    myGroupSID = NTDirectorySecurity.GetIdentityReferenceFromADGroup (inADPrincipalOrCrmGUID);
                    if (myGroupSID == null) {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282735289));
                        }

                        // The NTAccount constructor throws for a null or empty name, which ends in
                        // the outer catch and false.
                        myAccount = new NTAccount (inADPrincipalOrCrmGUID);
                        myGroupSID = myAccount;
                        myDirectorySecurity.SetOwner (myAccount);
                    } else {
                        if (Debugger.DebuggingIsActive) {
                            ManagedConnection.Instance.DebugMsg (dx.ars (-1282735338));
                        }
                        myDirectorySecurity.SetOwner (myGroupSID);
                    }

                    try 	
                    {
                        // If listing the files throws, the empty outer catch skips all files and
                        // the method goes on with the subdirectories.
                        foreach (FileInfo myFile in myDirectoryInfo.GetFiles ()) {
                            try 		
                            {
                                FileSecurity myFileSecurity = File.GetAccessControl (myFile.FullName);
                                // myGroupSID holds either the SID found above or the NTAccount
                                // assigned in the other branch, so files get the same owner as the
                                // directory.
                                myFileSecurity.SetOwner (myGroupSID);
                                myFile.SetAccessControl (myFileSecurity);
                            }
                            catch 
                            {
                            }
                        }
                    }
                    catch 
                    {
                    }
                    foreach (DirectoryInfo myDirectoryTarget in myDirectoryInfo.GetDirectories ()) {
                        // The already mapped name is passed down, so each level repeats only the
                        // directory search.
                        NTDirectorySecurity.TakeDirectoryOwnerShip (myDirectoryTarget.FullName, inADPrincipalOrCrmGUID);
                    }
                    if (Debugger.DebuggingIsActive) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282735159));
                    }
                    // The owner of this directory is written last, after the whole subtree below
                    // it has been handled.
                    myDirectoryInfo.SetAccessControl (myDirectorySecurity);
                    return true;
                }

                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282735229) + inDirectoryName);
                }
            }
            catch (Exception myMainException) 
            {
                if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg (dx.ars (-1282735537) + myMainException.Message);
                    if (myMainException.InnerException != null) {
                        ManagedConnection.Instance.DebugMsg (dx.ars (-1282735567) + myMainException.InnerException.Message);
                    }
                }
                Debugger.UserDebugger.LastException = myMainException;

                return false;
            }
            return false;
        }

        /// <summary>
        /// True when both references translate to the same SID. A null reference or a failed
        /// translation gives false.
        /// </summary>
        private static bool EqualSecurityIdentifiers (IdentityReference inReferenceSource, IdentityReference inReferenceTarget) 
        {
            try 
            {
                if ((inReferenceSource == null) || (inReferenceTarget == null)) {
                    return false;
                }
                // Translate on a SecurityIdentifier returns the same SID, and on an NTAccount asks
                // Windows for the account's SID; an account that cannot be mapped throws
                // IdentityNotMappedException, which the catch turns into false.
                return inReferenceSource.Translate (typeof (SecurityIdentifier)).Value == inReferenceTarget.Translate (typeof (SecurityIdentifier)).Value;
            }
            catch 
            {
                return false;
            }
        }

        /// <summary>
        /// Escapes the characters that have meaning inside an LDAP filter value: backslash, '*',
        /// '(', ')' and NUL each become a backslash followed by two hex digits of the character
        /// code. For example "a*(b)" becomes "a\2a\28b\29". Null or empty input comes back as is.
        /// Every character is examined once, so the backslashes added here are never escaped a
        /// second time.
        /// </summary>
        private static string EscapeLdapFilterValue (string inValue) 
        {
            if (String.IsNullOrEmpty (inValue)) {
                return inValue;
            }
            StringBuilder myBuilder = new StringBuilder ();
            foreach (char myChar in inValue) {
                switch (myChar) {
                    // Backslash is escaped as well, because it starts the hex escapes; left alone,
                    // a backslash in a name would be read as the start of one.
                    case '\\':
                        myBuilder.Append ("\\5c");
                        break;
                    case '*':
                        myBuilder.Append ("\\2a");
                        break;
                    case '(':
                        myBuilder.Append ("\\28");
                        break;
                    case ')':
                        myBuilder.Append ("\\29");
                        break;
                    case '\0':
                        myBuilder.Append ("\\00");
                        break;
                    default:
                        myBuilder.Append (myChar);
                        break;
                }
            }
            return myBuilder.ToString ();
        }
    }	
}
