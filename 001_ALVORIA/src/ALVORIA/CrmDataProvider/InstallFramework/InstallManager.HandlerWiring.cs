/*
 * Connects one InstallManager instance to pluggable handler objects and supplies two small helpers
 * used during setup. Each WireUp method stores the handler in a field and subscribes the handler's
 * methods to the manager's events, so raising an event calls into that handler. The matching
 * WireDown method, given the same instance, unsubscribes those methods again. The configure and
 * uninstall wirings subscribe to several of the same events, such as BeforeLaunchConfig and
 * OnContinueRetrieveSitemap. Ten events here use lock-free add and remove accessors over private
 * delegate fields; the file also offers a lazily built tray icon and an uninstall-registry lookup.
 */
using Microsoft.Win32;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;
using System;
using System.Threading;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.InstallFramework
{
	public partial class InstallManager : IOrganizationBrowser
	{
		/// <summary>
		/// Builds the tray icon on first read and returns the same instance after that. Visible is
		/// set in the initializer, so the icon appears in the notification area as soon as it is
		/// first requested. Any exception during creation is swallowed and null is returned, so
		/// callers must check for null. The field then stays null, and the next read tries to
		/// create the icon again.
		/// </summary>
		public NotifyIcon NotifyIcon
		{
			get
			{
				try
				{
					if (this.notifyIcon == null)
					{
						this.notifyIcon = new NotifyIcon
						{
							Icon = Resources.logo,
							Text = "Configuring ALVORIA Payout Processing",
							Visible = true
						};
					}
					return this.notifyIcon;
				}
				catch
				{
				}

				// Reached only when creation threw; the empty catch above lets control fall
				// through to here.
				return null;
			}
		}
        /// <summary>
        /// Reports whether any entry under the machine-wide uninstall keys has a DisplayName equal
        /// to the given name, ignoring case. It searches the WOW6432Node key first and the native
        /// key second, and returns true at the first match. An exception anywhere in either search
        /// ends the method with false, so an error during the first search also skips the second.
        /// Example: an entry whose DisplayName is "Payout Processing" matches an argument of
        /// "PAYOUT processing".
        /// </summary>
        public static bool IsProductInstalled(string inProductDisplayName)
        {
            try
            {
                {
                    string[] subkeyNames;
                    string registryKeyPath;

                    // The braces give subkeyNames and registryKeyPath their own scope, so the
                    // second search can declare the same names again.
                    registryKeyPath = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
                    // OpenSubKey opens the key read-only and returns null when it does not exist;
                    // the null check below skips this search in that case.
                    using (RegistryKey localKey = Registry.LocalMachine.OpenSubKey(registryKeyPath))
                    {
                        if (localKey != null)
                        {
                            // GetSubKeyNames reads every entry name up front; because the loop
                            // returns at the first match, later entries are never opened.
                            subkeyNames = localKey.GetSubKeyNames();

                            for (int i = 0; i < subkeyNames.Length; i++)
                            {
                                // Each entry is disposed at the end of its iteration, so at most
                                // one child key is open next to the parent. An entry removed
                                // between listing and opening comes back null and is skipped.
                                using (RegistryKey key = localKey.OpenSubKey(subkeyNames[i]))
                                {
                                    if (key != null)
                                    {
                                        {
                                            // Convert.ToString turns a missing DisplayName into an
                                            // empty string instead of null, so ToLower is never
                                            // called on null for entries that lack the value.
                                            // ToLower uses the current culture, so the match
                                            // follows that culture's casing rules.
                                            if (Convert.ToString(key.GetValue("DisplayName")).ToLower().Equals(inProductDisplayName.ToLower()))
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                {
                    string[] subkeyNames;
                    string registryKeyPath;

                    // Searches the native uninstall key. This runs only when the first search
                    // found no match and threw nothing.
                    registryKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                    using (RegistryKey localKey = Registry.LocalMachine.OpenSubKey(registryKeyPath))
                    {
                        subkeyNames = localKey.GetSubKeyNames();

                        for (int i = 0; i < subkeyNames.Length; i++)
                        {
                            using (RegistryKey key = localKey.OpenSubKey(subkeyNames[i]))
                            {
                                if (key != null)
                                {
                                    {
                                        if (Convert.ToString(key.GetValue("DisplayName")).ToLower().Equals(inProductDisplayName.ToLower()))
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Every failure is reported the same way as "not found", so a caller cannot tell
                // an unreadable registry from an absent product.
                return false;
            }
            // Both searches finished without a match.
            return false;
        }
        // Backing fields of the events below; the install steps raise the events through them.
        private InstallManager.RequestConfigLauncherForOrganization onConfigurationNotFoundForOrganization;
        /// <summary>
        /// Each of these fields is null while nothing is subscribed. Invoking a null delegate
        /// throws, so code that raises one of these events must test the field first.
        /// </summary>
        private OrganizationBrowser.OrganizationEvent afterLaunchConfigForOrganization;
        private InstallManager.LaunchConfigFailedForOrganization onLaunchConfigFailedForOrganization;
        private InstallManager.ChangeSitemap onRemoveSiteMap;
        private InstallManager.ContinueRequestSiteMapFailed onContinueRemoveSiteMapFailedRequest;
        private InstallManager.ContinueRequest onContinueCustomUpgradeActionRequest;
        private InstallManager.RequestControlInfoUpgrade onApplicationUpgradeStart;
        private InstallManager.OnRequestIISSiteInstallation onContinueUpgradeIISSiteInstallation;
        private InstallManager.IISSiteRequestApplicatioPort onIISSiteUpgradeRequestApplicationPort;
        private InstallManager.VoidDelegate onUpgradeFinished;
        /// <summary>
        /// The add and remove accessors use an explicit lock-free loop. add takes a snapshot of the
        /// field, builds the combined delegate, and publishes it with CompareExchange only if the
        /// field still holds the snapshot. CompareExchange returns what the field actually held, so
        /// a mismatch means another thread changed it, and the loop retries from that newer value.
        /// Example: threads adding A and B both see null; one publishes A, the other gets A back,
        /// retries, and publishes A+B, so neither subscription is lost.
        /// </summary>
        public event InstallManager.RequestConfigLauncherForOrganization OnConfigurationNotFoundForOrganization
        {
            add
            {
                InstallManager.RequestConfigLauncherForOrganization requestConfigLauncherForOrganization = this.onConfigurationNotFoundForOrganization;
                InstallManager.RequestConfigLauncherForOrganization requestConfigLauncherForOrganization2;
                do
                {
                    requestConfigLauncherForOrganization2 = requestConfigLauncherForOrganization;
                    // Delegate.Combine with a null first argument returns value itself, so the
                    // first subscriber becomes the whole list. Combining a handler that is already
                    // present appends a second copy, which is then invoked twice.
                    InstallManager.RequestConfigLauncherForOrganization value2 = (InstallManager.RequestConfigLauncherForOrganization)Delegate.Combine(requestConfigLauncherForOrganization2, value);
                    requestConfigLauncherForOrganization = Interlocked.CompareExchange<InstallManager.RequestConfigLauncherForOrganization>(ref this.onConfigurationNotFoundForOrganization, value2, requestConfigLauncherForOrganization2);
                }
                while (requestConfigLauncherForOrganization != requestConfigLauncherForOrganization2);
            }
            // remove runs the same retry loop. Delegate.Remove drops the last occurrence of value
            // from the invocation list. If value is not in the list, the result is the snapshot
            // itself and nothing changes. Removing the only handler leaves the field null.
            remove
            {
                InstallManager.RequestConfigLauncherForOrganization requestConfigLauncherForOrganization = this.onConfigurationNotFoundForOrganization;
                InstallManager.RequestConfigLauncherForOrganization requestConfigLauncherForOrganization2;
                do
                {
                    requestConfigLauncherForOrganization2 = requestConfigLauncherForOrganization;
                    InstallManager.RequestConfigLauncherForOrganization value2 = (InstallManager.RequestConfigLauncherForOrganization)Delegate.Remove(requestConfigLauncherForOrganization2, value);
                    requestConfigLauncherForOrganization = Interlocked.CompareExchange<InstallManager.RequestConfigLauncherForOrganization>(ref this.onConfigurationNotFoundForOrganization, value2, requestConfigLauncherForOrganization2);
                }
                while (requestConfigLauncherForOrganization != requestConfigLauncherForOrganization2);
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap loop as OnConfigurationNotFoundForOrganization, over
        /// afterLaunchConfigForOrganization. WireUp_ForUninstall subscribes the uninstall handler's
        /// AfterLaunchConfigForOrganization to it.
        /// </summary>
        public event OrganizationBrowser.OrganizationEvent AfterLaunchConfigForOrganization
        {
            add
            {
                OrganizationBrowser.OrganizationEvent organizationEvent = this.afterLaunchConfigForOrganization;
                OrganizationBrowser.OrganizationEvent organizationEvent2;
                do
                {
                    organizationEvent2 = organizationEvent;
                    OrganizationBrowser.OrganizationEvent value2 = (OrganizationBrowser.OrganizationEvent)Delegate.Combine(organizationEvent2, value);
                    organizationEvent = Interlocked.CompareExchange<OrganizationBrowser.OrganizationEvent>(ref this.afterLaunchConfigForOrganization, value2, organizationEvent2);
                }
                while (organizationEvent != organizationEvent2);
            }
            remove
            {
                OrganizationBrowser.OrganizationEvent organizationEvent = this.afterLaunchConfigForOrganization;
                OrganizationBrowser.OrganizationEvent organizationEvent2;
                do
                {
                    organizationEvent2 = organizationEvent;
                    OrganizationBrowser.OrganizationEvent value2 = (OrganizationBrowser.OrganizationEvent)Delegate.Remove(organizationEvent2, value);
                    organizationEvent = Interlocked.CompareExchange<OrganizationBrowser.OrganizationEvent>(ref this.afterLaunchConfigForOrganization, value2, organizationEvent2);
                }
                while (organizationEvent != organizationEvent2);
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap add and remove loops as above. This is the
        /// per-organization failure event that the uninstall wiring uses.
        /// </summary>
        public event InstallManager.LaunchConfigFailedForOrganization OnLaunchConfigFailedForOrganization
        {
            add
            {
                InstallManager.LaunchConfigFailedForOrganization launchConfigFailedForOrganization = this.onLaunchConfigFailedForOrganization;
                InstallManager.LaunchConfigFailedForOrganization launchConfigFailedForOrganization2;
                do
                {
                    launchConfigFailedForOrganization2 = launchConfigFailedForOrganization;
                    InstallManager.LaunchConfigFailedForOrganization value2 = (InstallManager.LaunchConfigFailedForOrganization)Delegate.Combine(launchConfigFailedForOrganization2, value);
                    launchConfigFailedForOrganization = Interlocked.CompareExchange<InstallManager.LaunchConfigFailedForOrganization>(ref this.onLaunchConfigFailedForOrganization, value2, launchConfigFailedForOrganization2);
                }
                while (launchConfigFailedForOrganization != launchConfigFailedForOrganization2);
            }
            remove
            {
                InstallManager.LaunchConfigFailedForOrganization launchConfigFailedForOrganization = this.onLaunchConfigFailedForOrganization;
                InstallManager.LaunchConfigFailedForOrganization launchConfigFailedForOrganization2;
                do
                {
                    launchConfigFailedForOrganization2 = launchConfigFailedForOrganization;
                    InstallManager.LaunchConfigFailedForOrganization value2 = (InstallManager.LaunchConfigFailedForOrganization)Delegate.Remove(launchConfigFailedForOrganization2, value);
                    launchConfigFailedForOrganization = Interlocked.CompareExchange<InstallManager.LaunchConfigFailedForOrganization>(ref this.onLaunchConfigFailedForOrganization, value2, launchConfigFailedForOrganization2);
                }
                while (launchConfigFailedForOrganization != launchConfigFailedForOrganization2);
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap loops as above. It shares the ChangeSitemap delegate type
        /// with OnChangeSiteMap but is a separate event, subscribed only by WireUp_ForUninstall.
        /// </summary>
        public event InstallManager.ChangeSitemap OnRemoveSiteMap
        {
            add
            {
                InstallManager.ChangeSitemap changeSitemap = this.onRemoveSiteMap;
                InstallManager.ChangeSitemap changeSitemap2;
                do
                {
                    changeSitemap2 = changeSitemap;
                    InstallManager.ChangeSitemap value2 = (InstallManager.ChangeSitemap)Delegate.Combine(changeSitemap2, value);
                    changeSitemap = Interlocked.CompareExchange<InstallManager.ChangeSitemap>(ref this.onRemoveSiteMap, value2, changeSitemap2);
                }
                while (changeSitemap != changeSitemap2);
            }
            remove
            {
                InstallManager.ChangeSitemap changeSitemap = this.onRemoveSiteMap;
                InstallManager.ChangeSitemap changeSitemap2;
                do
                {
                    changeSitemap2 = changeSitemap;
                    InstallManager.ChangeSitemap value2 = (InstallManager.ChangeSitemap)Delegate.Remove(changeSitemap2, value);
                    changeSitemap = Interlocked.CompareExchange<InstallManager.ChangeSitemap>(ref this.onRemoveSiteMap, value2, changeSitemap2);
                }
                while (changeSitemap != changeSitemap2);
            }
        }

        /// <summary>
        /// Uses the same loops as above. WireUp_ForUninstall subscribes
        /// OnContinueRemoveSiteMapFailedRequest here. The configure wiring uses
        /// OnContinueChangeSiteMapFailedRequest instead, which has the same delegate type.
        /// </summary>
        public event InstallManager.ContinueRequestSiteMapFailed OnContinueRemoveSiteMapFailedRequest
        {
            add
            {
                InstallManager.ContinueRequestSiteMapFailed continueRequestSiteMapFailed = this.onContinueRemoveSiteMapFailedRequest;
                InstallManager.ContinueRequestSiteMapFailed continueRequestSiteMapFailed2;
                do
                {
                    continueRequestSiteMapFailed2 = continueRequestSiteMapFailed;
                    InstallManager.ContinueRequestSiteMapFailed value2 = (InstallManager.ContinueRequestSiteMapFailed)Delegate.Combine(continueRequestSiteMapFailed2, value);
                    continueRequestSiteMapFailed = Interlocked.CompareExchange<InstallManager.ContinueRequestSiteMapFailed>(ref this.onContinueRemoveSiteMapFailedRequest, value2, continueRequestSiteMapFailed2);
                }
                while (continueRequestSiteMapFailed != continueRequestSiteMapFailed2);
            }
            remove
            {
                InstallManager.ContinueRequestSiteMapFailed continueRequestSiteMapFailed = this.onContinueRemoveSiteMapFailedRequest;
                InstallManager.ContinueRequestSiteMapFailed continueRequestSiteMapFailed2;
                do
                {
                    continueRequestSiteMapFailed2 = continueRequestSiteMapFailed;
                    InstallManager.ContinueRequestSiteMapFailed value2 = (InstallManager.ContinueRequestSiteMapFailed)Delegate.Remove(continueRequestSiteMapFailed2, value);
                    continueRequestSiteMapFailed = Interlocked.CompareExchange<InstallManager.ContinueRequestSiteMapFailed>(ref this.onContinueRemoveSiteMapFailedRequest, value2, continueRequestSiteMapFailed2);
                }
                while (continueRequestSiteMapFailed != continueRequestSiteMapFailed2);
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap loops as above. WireUp_ForUpgrade subscribes the upgrade
        /// handler's OnContinueCustomUpgradeActionRequest to it.
        /// </summary>
        public event InstallManager.ContinueRequest OnContinueCustomUpgradeActionRequest
        {
            add
            {
                InstallManager.ContinueRequest continueRequest = this.onContinueCustomUpgradeActionRequest;
                InstallManager.ContinueRequest continueRequest2;
                do
                {
                    continueRequest2 = continueRequest;
                    InstallManager.ContinueRequest value2 = (InstallManager.ContinueRequest)Delegate.Combine(continueRequest2, value);
                    continueRequest = Interlocked.CompareExchange<InstallManager.ContinueRequest>(ref this.onContinueCustomUpgradeActionRequest, value2, continueRequest2);
                }
                while (continueRequest != continueRequest2);
            }
            remove
            {
                InstallManager.ContinueRequest continueRequest = this.onContinueCustomUpgradeActionRequest;
                InstallManager.ContinueRequest continueRequest2;
                do
                {
                    continueRequest2 = continueRequest;
                    InstallManager.ContinueRequest value2 = (InstallManager.ContinueRequest)Delegate.Remove(continueRequest2, value);
                    continueRequest = Interlocked.CompareExchange<InstallManager.ContinueRequest>(ref this.onContinueCustomUpgradeActionRequest, value2, continueRequest2);
                }
                while (continueRequest != continueRequest2);
            }
        }

        /// <summary>
        /// Uses the same loops as above. This is the event WireUp_ForUpgrade binds to the upgrade
        /// handler's OnApplicationUpgradeStart.
        /// </summary>
        public event InstallManager.RequestControlInfoUpgrade OnApplicationUpgradeStart
        {
            add
            {
                InstallManager.RequestControlInfoUpgrade requestControlInfoUpgrade = this.onApplicationUpgradeStart;
                InstallManager.RequestControlInfoUpgrade requestControlInfoUpgrade2;
                do
                {
                    requestControlInfoUpgrade2 = requestControlInfoUpgrade;
                    InstallManager.RequestControlInfoUpgrade value2 = (InstallManager.RequestControlInfoUpgrade)Delegate.Combine(requestControlInfoUpgrade2, value);
                    requestControlInfoUpgrade = Interlocked.CompareExchange<InstallManager.RequestControlInfoUpgrade>(ref this.onApplicationUpgradeStart, value2, requestControlInfoUpgrade2);
                }
                while (requestControlInfoUpgrade != requestControlInfoUpgrade2);
            }
            remove
            {
                InstallManager.RequestControlInfoUpgrade requestControlInfoUpgrade = this.onApplicationUpgradeStart;
                InstallManager.RequestControlInfoUpgrade requestControlInfoUpgrade2;
                do
                {
                    requestControlInfoUpgrade2 = requestControlInfoUpgrade;
                    InstallManager.RequestControlInfoUpgrade value2 = (InstallManager.RequestControlInfoUpgrade)Delegate.Remove(requestControlInfoUpgrade2, value);
                    requestControlInfoUpgrade = Interlocked.CompareExchange<InstallManager.RequestControlInfoUpgrade>(ref this.onApplicationUpgradeStart, value2, requestControlInfoUpgrade2);
                }
                while (requestControlInfoUpgrade != requestControlInfoUpgrade2);
            }
        }

        /// <summary>
        /// Upgrade counterpart of OnContinueIISSiteInstallation, with the same
        /// OnRequestIISSiteInstallation delegate type but its own backing field. A configure
        /// handler and an upgrade handler therefore never share subscriptions here.
        /// </summary>
        public event InstallManager.OnRequestIISSiteInstallation OnContinueUpgradeIISSiteInstallation
        {
            add
            {
                InstallManager.OnRequestIISSiteInstallation onRequestIISSiteInstallation = this.onContinueUpgradeIISSiteInstallation;
                InstallManager.OnRequestIISSiteInstallation onRequestIISSiteInstallation2;
                do
                {
                    onRequestIISSiteInstallation2 = onRequestIISSiteInstallation;
                    InstallManager.OnRequestIISSiteInstallation value2 = (InstallManager.OnRequestIISSiteInstallation)Delegate.Combine(onRequestIISSiteInstallation2, value);
                    onRequestIISSiteInstallation = Interlocked.CompareExchange<InstallManager.OnRequestIISSiteInstallation>(ref this.onContinueUpgradeIISSiteInstallation, value2, onRequestIISSiteInstallation2);
                }
                while (onRequestIISSiteInstallation != onRequestIISSiteInstallation2);
            }
            remove
            {
                InstallManager.OnRequestIISSiteInstallation onRequestIISSiteInstallation = this.onContinueUpgradeIISSiteInstallation;
                InstallManager.OnRequestIISSiteInstallation onRequestIISSiteInstallation2;
                do
                {
                    onRequestIISSiteInstallation2 = onRequestIISSiteInstallation;
                    InstallManager.OnRequestIISSiteInstallation value2 = (InstallManager.OnRequestIISSiteInstallation)Delegate.Remove(onRequestIISSiteInstallation2, value);
                    onRequestIISSiteInstallation = Interlocked.CompareExchange<InstallManager.OnRequestIISSiteInstallation>(ref this.onContinueUpgradeIISSiteInstallation, value2, onRequestIISSiteInstallation2);
                }
                while (onRequestIISSiteInstallation != onRequestIISSiteInstallation2);
            }
        }

        /// <summary>
        /// Upgrade counterpart of OnIISSiteRequestApplicationPort, with the same delegate type. It
        /// is kept separate so that only the upgrade handler answers during an upgrade.
        /// </summary>
        public event InstallManager.IISSiteRequestApplicatioPort OnIISSiteUpgradeRequestApplicationPort
        {
            add
            {
                InstallManager.IISSiteRequestApplicatioPort iissiteRequestApplicatioPort = this.onIISSiteUpgradeRequestApplicationPort;
                InstallManager.IISSiteRequestApplicatioPort iissiteRequestApplicatioPort2;
                do
                {
                    iissiteRequestApplicatioPort2 = iissiteRequestApplicatioPort;
                    InstallManager.IISSiteRequestApplicatioPort value2 = (InstallManager.IISSiteRequestApplicatioPort)Delegate.Combine(iissiteRequestApplicatioPort2, value);
                    iissiteRequestApplicatioPort = Interlocked.CompareExchange<InstallManager.IISSiteRequestApplicatioPort>(ref this.onIISSiteUpgradeRequestApplicationPort, value2, iissiteRequestApplicatioPort2);
                }
                while (iissiteRequestApplicatioPort != iissiteRequestApplicatioPort2);
            }
            remove
            {
                InstallManager.IISSiteRequestApplicatioPort iissiteRequestApplicatioPort = this.onIISSiteUpgradeRequestApplicationPort;
                InstallManager.IISSiteRequestApplicatioPort iissiteRequestApplicatioPort2;
                do
                {
                    iissiteRequestApplicatioPort2 = iissiteRequestApplicatioPort;
                    InstallManager.IISSiteRequestApplicatioPort value2 = (InstallManager.IISSiteRequestApplicatioPort)Delegate.Remove(iissiteRequestApplicatioPort2, value);
                    iissiteRequestApplicatioPort = Interlocked.CompareExchange<InstallManager.IISSiteRequestApplicatioPort>(ref this.onIISSiteUpgradeRequestApplicationPort, value2, iissiteRequestApplicatioPort2);
                }
                while (iissiteRequestApplicatioPort != iissiteRequestApplicatioPort2);
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap loops as above, over a VoidDelegate field.
        /// WireUp_ForUpgrade binds the upgrade handler's OnUpgradeFinished to it.
        /// </summary>
        public event InstallManager.VoidDelegate OnUpgradeFinished
        {
            add
            {
                InstallManager.VoidDelegate voidDelegate = this.onUpgradeFinished;
                InstallManager.VoidDelegate voidDelegate2;
                do
                {
                    voidDelegate2 = voidDelegate;
                    InstallManager.VoidDelegate value2 = (InstallManager.VoidDelegate)Delegate.Combine(voidDelegate2, value);
                    voidDelegate = Interlocked.CompareExchange<InstallManager.VoidDelegate>(ref this.onUpgradeFinished, value2, voidDelegate2);
                }
                while (voidDelegate != voidDelegate2);
            }
            remove
            {
                InstallManager.VoidDelegate voidDelegate = this.onUpgradeFinished;
                InstallManager.VoidDelegate voidDelegate2;
                do
                {
                    voidDelegate2 = voidDelegate;
                    InstallManager.VoidDelegate value2 = (InstallManager.VoidDelegate)Delegate.Remove(voidDelegate2, value);
                    voidDelegate = Interlocked.CompareExchange<InstallManager.VoidDelegate>(ref this.onUpgradeFinished, value2, voidDelegate2);
                }
                while (voidDelegate != voidDelegate2);
            }
        }

        /// <summary>
        /// Subscribes every install-phase event to the matching method of the given handler and
        /// keeps the handler in installHandler. Each call adds one more subscription. Calling it twice without
        /// WireDown_ForConfigure would invoke each handler method twice.
        /// </summary>
        internal void WireUp_ForConfigure(ALVORIA.CrmDataProvider.InstallFramework.Interfaces.IInstallHandler inInstallHandler)
		{
			// The handler is stored before any subscription, so the field already refers to it
			// when the first event fires. A call with a different handler overwrites the field,
			// but the earlier handler's subscriptions stay in place.
			this.installHandler = inInstallHandler;
			// Each line binds a delegate to this particular handler object. That
			// target-plus-method pair is what WireDown_ForConfigure later has to match.
			this.OnApplicationStart += new InstallManager.RequestControlInfoInstall(inInstallHandler.StartInstallation);
			this.BeforeRetrieveInitParameters += new InstallManager.RequestInitParameters(inInstallHandler.BeforeRetrieveInitParameters);
			this.AfterRetrieveInitParameters += new InstallManager.RespondInitParameters(inInstallHandler.AfterRetrieveInitParameters);
			this.OnRequestSilentRegistryFile += new InstallManager.RequestSilentRegistryFile(inInstallHandler.ProvideSilentInstallRegistryFile);
			this.BeforeUseSilentRegistryFile += new InstallManager.UseSilentRegistryFile(inInstallHandler.BeforeUseSilentRegistryFile);
			this.AfterUseSilentRegistryFile += new InstallManager.RespondInitParameters(inInstallHandler.AfterUseSilentRegistryFile);
			this.OnContinueCheckUserDefaultInstallationRights += new InstallManager.ContinueRequest(inInstallHandler.OnContinueCheckUserRights);
			this.OnRequestAdditionalPrivileges += new InstallManager.RequestAdditionalRightsCheck(inInstallHandler.ProvideAdditionalPrivilegeChecks);
			this.OnContinueAdditionalPrivilegeCheckFailed += new InstallManager.AdditionalRightsFailedContinueRequest(inInstallHandler.OnContinueAdditionalPrivilegeCheckFailed);
			this.OnAdditionalPrivilegeCheckPassed += new InstallManager.VoidDelegate(inInstallHandler.AdditionalPrivilegeCheckPassed);
			this.BeforeSolutionProcessing += new InstallManager.SolutionProcessing(inInstallHandler.BeforeSolutionProcessing);
			this.OnSolutionProcessingFailed += new InstallManager.SolutionProcessingFailedContinueRequest(inInstallHandler.OnSolutionProcessingFailed);
			this.OnContinueRetrieveSitemap += new InstallManager.ContinueRequest(inInstallHandler.OnContinueRetrieveSitemap);
			this.OnChangeSiteMap += new InstallManager.ChangeSitemap(inInstallHandler.OnChangeSiteMap);
			this.OnContinueChangeSiteMapFailedRequest += new InstallManager.ContinueRequestSiteMapFailed(inInstallHandler.OnContinueChangeSiteMapFailedRequest);
			this.OnContinueIISSiteInstallation += new InstallManager.OnRequestIISSiteInstallation(inInstallHandler.OnContinueIISSiteInstallation);
			this.OnContinueIISSiteInstallationFailed += new InstallManager.OnRequestIISSiteInstallation(inInstallHandler.OnContinueIISSiteInstallationFailed);
			this.OnIISSiteRequestApplicationPort += new InstallManager.IISSiteRequestApplicatioPort(inInstallHandler.OnIISSiteRequestApplicationPort);
			this.OnRetryIISSiteInstallation += new InstallManager.OnRequestISSiteInstallationFailureRetry(inInstallHandler.OnContinueRetryIISSiteInstallation);
			this.OnIISSetupFinished += new InstallManager.VoidDelegate(inInstallHandler.OnIISSetupFinished);
			this.OnSettingsEntityCreated += new InstallManager.SettingsEntityCreated(inInstallHandler.OnSettingsEntityCreated);
			this.OnSettingsEntityCreateFailed += new InstallManager.VoidDelegate(inInstallHandler.OnSettingsEntityCreateFailed);
			// These four launch-config events, and OnContinueRetrieveSitemap above, are also
			// subscribed by WireUp_ForUninstall. If both wirings are active, both handlers are
			// subscribed to them.
			this.BeforeLaunchConfig += new InstallManager.VoidDelegate(inInstallHandler.BeforeLaunchConfig);
			this.OnConfigurationNotFound += new InstallManager.RequestConfigLauncher(inInstallHandler.OnConfigurationNotFound);
			this.OnLaunchConfigFailed += new InstallManager.LaunchConfigFailed(inInstallHandler.OnLaunchConfigFailed);
			this.AfterLaunchConfig += new InstallManager.VoidDelegate(inInstallHandler.AfterLaunchConfig);
			this.OnStartTaskSchedulerFailed += new InstallManager.VoidDelegate(inInstallHandler.OnStartTaskSchedulerFailed);
			this.OnScheduledTaskCreationFailed += new InstallManager.ScheduledTaskCreationFailed(inInstallHandler.OnScheduledTaskCreationFailed);
			this.OnScheduledTaskCreationSuccess += new InstallManager.ScheduledTaskCreationSuccess(inInstallHandler.OnScheduledTaskCreationSuccess);
			this.OnSolutionVersionInfo += new InstallManager.SolutionVersionInfoEvent(inInstallHandler.OnSolutionVersionInfo);
		}

		/// <summary>
		/// Undoes WireUp_ForConfigure for the same handler instance, event by event. It does not
		/// clear installHandler.
		/// </summary>
		internal void WireDown_ForConfigure(ALVORIA.CrmDataProvider.InstallFramework.Interfaces.IInstallHandler handler)
		{
			// A newly built delegate still matches the earlier subscription, because delegate
			// equality compares the target object and the method, not the delegate instance. For
			// that reason the same handler instance that was wired up must be passed here.
			this.OnApplicationStart -= new InstallManager.RequestControlInfoInstall(handler.StartInstallation);
			this.BeforeRetrieveInitParameters -= new InstallManager.RequestInitParameters(handler.BeforeRetrieveInitParameters);
			this.AfterRetrieveInitParameters -= new InstallManager.RespondInitParameters(handler.AfterRetrieveInitParameters);
			this.OnRequestSilentRegistryFile -= new InstallManager.RequestSilentRegistryFile(handler.ProvideSilentInstallRegistryFile);
			this.BeforeUseSilentRegistryFile -= new InstallManager.UseSilentRegistryFile(handler.BeforeUseSilentRegistryFile);
			this.AfterUseSilentRegistryFile -= new InstallManager.RespondInitParameters(handler.AfterUseSilentRegistryFile);
			this.OnContinueCheckUserDefaultInstallationRights -= new InstallManager.ContinueRequest(handler.OnContinueCheckUserRights);
			this.OnRequestAdditionalPrivileges -= new InstallManager.RequestAdditionalRightsCheck(handler.ProvideAdditionalPrivilegeChecks);
			this.OnContinueAdditionalPrivilegeCheckFailed -= new InstallManager.AdditionalRightsFailedContinueRequest(handler.OnContinueAdditionalPrivilegeCheckFailed);
			this.OnAdditionalPrivilegeCheckPassed -= new InstallManager.VoidDelegate(handler.AdditionalPrivilegeCheckPassed);
			this.BeforeSolutionProcessing -= new InstallManager.SolutionProcessing(handler.BeforeSolutionProcessing);
			this.OnSolutionProcessingFailed -= new InstallManager.SolutionProcessingFailedContinueRequest(handler.OnSolutionProcessingFailed);
			this.OnContinueRetrieveSitemap -= new InstallManager.ContinueRequest(handler.OnContinueRetrieveSitemap);
			this.OnChangeSiteMap -= new InstallManager.ChangeSitemap(handler.OnChangeSiteMap);
			this.OnContinueChangeSiteMapFailedRequest -= new InstallManager.ContinueRequestSiteMapFailed(handler.OnContinueChangeSiteMapFailedRequest);
			this.OnContinueIISSiteInstallation -= new InstallManager.OnRequestIISSiteInstallation(handler.OnContinueIISSiteInstallation);
			this.OnContinueIISSiteInstallationFailed -= new InstallManager.OnRequestIISSiteInstallation(handler.OnContinueIISSiteInstallationFailed);
			this.OnIISSiteRequestApplicationPort -= new InstallManager.IISSiteRequestApplicatioPort(handler.OnIISSiteRequestApplicationPort);
			this.OnRetryIISSiteInstallation -= new InstallManager.OnRequestISSiteInstallationFailureRetry(handler.OnContinueRetryIISSiteInstallation);
			this.OnIISSetupFinished -= new InstallManager.VoidDelegate(handler.OnIISSetupFinished);
			this.OnSettingsEntityCreated -= new InstallManager.SettingsEntityCreated(handler.OnSettingsEntityCreated);
			this.OnSettingsEntityCreateFailed -= new InstallManager.VoidDelegate(handler.OnSettingsEntityCreateFailed);
			this.BeforeLaunchConfig -= new InstallManager.VoidDelegate(handler.BeforeLaunchConfig);
			this.OnConfigurationNotFound -= new InstallManager.RequestConfigLauncher(handler.OnConfigurationNotFound);
			this.OnLaunchConfigFailed -= new InstallManager.LaunchConfigFailed(handler.OnLaunchConfigFailed);
			this.AfterLaunchConfig -= new InstallManager.VoidDelegate(handler.AfterLaunchConfig);
			this.OnStartTaskSchedulerFailed -= new InstallManager.VoidDelegate(handler.OnStartTaskSchedulerFailed);
			this.OnScheduledTaskCreationFailed -= new InstallManager.ScheduledTaskCreationFailed(handler.OnScheduledTaskCreationFailed);
			this.OnScheduledTaskCreationSuccess -= new InstallManager.ScheduledTaskCreationSuccess(handler.OnScheduledTaskCreationSuccess);
			this.OnSolutionVersionInfo -= new InstallManager.SolutionVersionInfoEvent(handler.OnSolutionVersionInfo);
		}

		/// <summary>
		/// Wires the upgrade events to the given handler and keeps it in upgradeHandler. WireDown_ForUpgrade
		/// removes exactly these five.
		/// </summary>
		internal void WireUp_ForUpgrade(ALVORIA.CrmDataProvider.InstallFramework.Interfaces.IUpgradeHandler inUpgradeHandler)
		{
			// As in the configure wiring, the handler is kept in upgradeHandler before
			// subscribing. All five upgrade events are declared above, so these additions go
			// through the compare-and-swap add loops.
			this.upgradeHandler = inUpgradeHandler;
			this.OnApplicationUpgradeStart += new InstallManager.RequestControlInfoUpgrade(inUpgradeHandler.OnApplicationUpgradeStart);
			this.OnContinueCustomUpgradeActionRequest += new InstallManager.ContinueRequest(inUpgradeHandler.OnContinueCustomUpgradeActionRequest);
			this.OnUpgradeFinished += new InstallManager.VoidDelegate(inUpgradeHandler.OnUpgradeFinished);
			this.OnContinueUpgradeIISSiteInstallation += new InstallManager.OnRequestIISSiteInstallation(inUpgradeHandler.OnContinueIISSiteInstallation);
			this.OnIISSiteUpgradeRequestApplicationPort += new InstallManager.IISSiteRequestApplicatioPort(inUpgradeHandler.OnIISSiteRequestApplicationPort);
		}

		/// <summary>
		/// Unsubscribes the five upgrade events for the given handler through the Delegate.Remove
		/// loops above. A handler that was never wired leaves the lists unchanged. upgradeHandler
		/// keeps its value afterwards.
		/// </summary>
		internal void WireDown_ForUpgrade(ALVORIA.CrmDataProvider.InstallFramework.Interfaces.IUpgradeHandler inUpgradeHandler)
		{
			this.OnApplicationUpgradeStart -= new InstallManager.RequestControlInfoUpgrade(inUpgradeHandler.OnApplicationUpgradeStart);
			this.OnContinueCustomUpgradeActionRequest -= new InstallManager.ContinueRequest(inUpgradeHandler.OnContinueCustomUpgradeActionRequest);
			this.OnUpgradeFinished -= new InstallManager.VoidDelegate(inUpgradeHandler.OnUpgradeFinished);
			this.OnContinueUpgradeIISSiteInstallation -= new InstallManager.OnRequestIISSiteInstallation(inUpgradeHandler.OnContinueIISSiteInstallation);
			this.OnIISSiteUpgradeRequestApplicationPort -= new InstallManager.IISSiteRequestApplicatioPort(inUpgradeHandler.OnIISSiteRequestApplicationPort);
		}

		/// <summary>
		/// Wires the backup events to the given handler and keeps it in backupHandler. WireDown_ForBackup
		/// removes the same three.
		/// </summary>
		internal void WireUp_ForBackup(ALVORIA.CrmDataProvider.InstallFramework.Interfaces.IBackupHandler inBackupHandler)
		{
			// backupHandler is replaced on every call. A previously wired handler stays subscribed
			// until WireDown_ForBackup is called with that same instance.
			this.backupHandler = inBackupHandler;
			this.OnApplicationBackupStart += new InstallManager.RequestControlInfoBackup(inBackupHandler.OnApplicationBackupStart);
			this.OnContinueCustomBackupActionRequest += new InstallManager.ContinueRequest(inBackupHandler.OnContinueCustomBackupActionRequest);
			this.OnBackupFinished += new InstallManager.VoidDelegate(inBackupHandler.OnBackupFinished);
		}

		/// <summary>
		/// Removes the three backup subscriptions of the given handler. backupHandler is left as it
		/// is, so it can still refer to a handler that no longer receives these events.
		/// </summary>
		internal void WireDown_ForBackup(ALVORIA.CrmDataProvider.InstallFramework.Interfaces.IBackupHandler inBackupHandler)
		{
			this.OnApplicationBackupStart -= new InstallManager.RequestControlInfoBackup(inBackupHandler.OnApplicationBackupStart);
			this.OnContinueCustomBackupActionRequest -= new InstallManager.ContinueRequest(inBackupHandler.OnContinueCustomBackupActionRequest);
			this.OnBackupFinished -= new InstallManager.VoidDelegate(inBackupHandler.OnBackupFinished);
		}

		/// <summary>
		/// Wires the uninstall flow to the given handler and keeps it in uninstallHandler. This includes the
		/// per-organization launch-config and sitemap-removal events.
		/// </summary>
		internal void WireUp_ForUninstall(ALVORIA.CrmDataProvider.InstallFramework.Interfaces.IUninstallHandler inUninstallHandler)
		{
			// Like the other wirings, this stores the handler first. Five of the events it
			// subscribes are declared above and use the compare-and-swap accessors:
			// OnConfigurationNotFoundForOrganization, OnLaunchConfigFailedForOrganization,
			// AfterLaunchConfigForOrganization, OnRemoveSiteMap and
			// OnContinueRemoveSiteMapFailedRequest.
			this.uninstallHandler = inUninstallHandler;
			this.OnApplicationUninstallStart += new InstallManager.RequestControlInfoUninstall(inUninstallHandler.OnApplicationUninstallStart);
			this.OnContinueUpgradingUninstallListOrganizationsRequest += new InstallManager.ContinueRequest(inUninstallHandler.OnContinueUpgradingUninstallListOrganizationsRequest);
			this.OnUpgradingUninstallOrganizationHasSettings += new OrganizationBrowser.OrganizationSettingsEvent(inUninstallHandler.OnUpgradingUninstallOrganizationHasSettings);
			this.NoOrganizationsFound += new InstallManager.VoidDelegate(inUninstallHandler.NoOrganizationsFound);
			this.OnUpgradingUninstallFinished += new InstallManager.VoidDelegate(inUninstallHandler.OnUpgradingUninstallFinished);
			// These four events are shared with WireUp_ForConfigure. If a configure handler is
			// still wired, it stays subscribed to them alongside this handler.
			this.BeforeLaunchConfig += new InstallManager.VoidDelegate(inUninstallHandler.BeforeLaunchConfig);
			this.OnConfigurationNotFound += new InstallManager.RequestConfigLauncher(inUninstallHandler.OnConfigurationNotFound);
			this.OnLaunchConfigFailed += new InstallManager.LaunchConfigFailed(inUninstallHandler.OnLaunchConfigFailed);
			this.AfterLaunchConfig += new InstallManager.VoidDelegate(inUninstallHandler.AfterLaunchConfig);
			// BeforeLaunchConfigForOrganization and AfterLaunchConfigForOrganization share the
			// OrganizationEvent delegate type. The not-found and failed events each use their own
			// organization-specific delegate type.
			this.BeforeLaunchConfigForOrganization += new OrganizationBrowser.OrganizationEvent(inUninstallHandler.BeforeLaunchConfigForOrganization);
			this.OnConfigurationNotFoundForOrganization += new InstallManager.RequestConfigLauncherForOrganization(inUninstallHandler.OnConfigurationNotFoundForOrganization);
			this.OnLaunchConfigFailedForOrganization += new InstallManager.LaunchConfigFailedForOrganization(inUninstallHandler.OnLaunchConfigFailedForOrganization);
			this.AfterLaunchConfigForOrganization += new OrganizationBrowser.OrganizationEvent(inUninstallHandler.AfterLaunchConfigForOrganization);
			this.OnRemoveUninstallStart += new InstallManager.VoidDelegate(inUninstallHandler.OnRemoveUninstallStart);
			this.OnRemoveUninstallFinish += new InstallManager.DefaultUninstallContainerEvent(inUninstallHandler.OnRemoveUninstallFinish);
			this.OnContinueRemoveSettingsEntityRequest += new InstallManager.ContinueRequest(inUninstallHandler.OnContinueRemoveSettingsEntityRequest);
			// OnContinueRetrieveSitemap is the other event shared with the configure wiring.
			// Removal goes through OnRemoveSiteMap rather than the OnChangeSiteMap event that
			// configure uses.
			this.OnContinueRetrieveSitemap += new InstallManager.ContinueRequest(inUninstallHandler.OnContinueRetrieveSitemap);
			this.OnRemoveSiteMap += new InstallManager.ChangeSitemap(inUninstallHandler.OnRemoveSiteMap);
			this.OnContinueRemoveSiteMapFailedRequest += new InstallManager.ContinueRequestSiteMapFailed(inUninstallHandler.OnContinueRemoveSiteMapFailedRequest);
			this.OnRemoveUninstallOrganizationHasSettings += new OrganizationBrowser.OrganizationSettingsEvent(inUninstallHandler.OnRemoveUninstallOrganizationHasSettings);
			this.OnContinueDeleteSolutionRequest += new InstallManager.OrganizationSolutionContinueEvent(inUninstallHandler.OnContinueDeleteSolutionRequest);
		}

	}
}
