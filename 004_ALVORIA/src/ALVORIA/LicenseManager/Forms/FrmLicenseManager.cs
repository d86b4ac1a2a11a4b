/*
 * Runs a license manager window that lists installed product settings as menu entries, checks each
 * entry's license and shows the selected product's license in a docked panel. The constructor
 * builds the layout, adds the license panel, forces handle creation and starts a one-shot timer.
 * The tick resolves a connection from the first command-line argument or a supplied connection,
 * then builds the menu, selects the start item and hides the loading panel. Each menu item carries
 * its settings entity in Tag (through a SettingsHolder) and its last LicenseResult in Tag2.
 * Selecting an item, loading a license file and refreshing all pass through
 * ButtonSelectProduct_Click, which updates mySelectedSettings, mySelectedMenuItem and
 * thisLicenseResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.ListMenuControl;
using ALVORIA.LicenseManager.Controller;
using Sytem.Graphics;

namespace ALVORIA.LicenseManager.Forms
{
    public class FrmLicenseManager : Form
    {
        #region Variables

        #region Common
        // The license info panel showing the license of the selected product
        private ALVORIA.CrmDataProvider.UserControls.ucLicenseInfo ucLicenseInfo1;

        // The crm settings entity containing the license key, if available (otherwise display install or trial license dialog differently)
        private ALVORIA.CrmDataProvider.Titan.Settings.SettingsEntity mySelectedSettings;

        // The license key installed or to be installed
        private string newLicenseKey = string.Empty;

        // The serial number for the license key installed or to be installed
        private string newLicenseSerial = string.Empty;

        // list menu item belonging to the settings entity for the portal user
        private ALVORIA.CrmDataProvider.ListMenuControl.ListMenuItem mySelectedMenuItem;

        // all products found for which a menu item has been created
        private List<ALVORIA.CrmDataProvider.Titan.Settings.eProduct> foundProductTypes = new List<ALVORIA.CrmDataProvider.Titan.Settings.eProduct>();

        // menu items by product
        private Dictionary<ALVORIA.CrmDataProvider.Titan.Settings.eProduct, ListMenuItem> overallMenuItem = new Dictionary<ALVORIA.CrmDataProvider.Titan.Settings.eProduct, ListMenuItem>();

        // license state overlay icons
        private System.Drawing.Image keyIconGreen = ALVORIA.LicenseManager.Controller.RessourceController.GetImage("KeyIcon_Green");
        /// <summary>
        /// These images are loaded once, when the form is constructed. UpdateMenuItemLicense
        /// assigns the resized result to a local, so the fields keep their original images and are
        /// reused for every menu item.
        /// </summary>
        private System.Drawing.Image keyIconBlue = ALVORIA.LicenseManager.Controller.RessourceController.GetImage("KeyIcon_Blue");
        private System.Drawing.Image keyIconError = ALVORIA.LicenseManager.Controller.RessourceController.GetImage("KeyIcon_Error");

        public int offsetMarker = 200;
        #endregion

        #region License Check
        // The license check result for the portal user
        ALVORIA.CrmDataProvider.Licensing.LicenseResult thisLicenseResult;
        #endregion

        #region Additional
        /// <summary>
        /// Only the connection constructor sets this. When it is non-null, FindLicensedProduct uses
        /// it and its Product instead of the command-line argument and does not show the connection
        /// dialog.
        /// </summary>
        private ALVORIA.CrmDataProvider.ManagedConnection localConnection;
        #endregion

        /// <summary>
        /// The timer tick reads this, not the constructor. The connection constructor passes an
        /// empty array, so FindLicensedProduct checks Length before it reads index 0.
        /// </summary>
        private string[] commandArgsInternal;

        /// <summary>
        /// InitProductMenu uses this to re-invoke itself on the menu's creating thread with the
        /// same item sequence.
        /// </summary>
        private delegate void ListItemsInvoker(List<ListMenuItem> items);
        private delegate void ObjectInvoker(object parameter);
        private delegate void VoidInvoker();
        #endregion

        #region Constructor
        /// <summary>
        /// Both public constructors chain to this one, and the order of its steps matters.
        /// InitializeComponent must run before UpdateLicensePanel, which adds its control to
        /// pnlLicenseInfo. Reading Handle forces the window handles to exist so that InvokeRequired
        /// checks give real answers. The timer is started last, so loading begins only once the
        /// message loop runs.
        /// </summary>
        private FrmLicenseManager()
        {
            // Makes WinForms install its synchronization context on this thread when controls are
            // created.
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = true;

            UIController.Instance.DefaultDebugger.Information("FrmLicenseManager::c_tor");
            InitializeComponent();

            // The parameterless overload only creates and docks the info control. No license is
            // checked at this point.
            UpdateLicensePanel();

            // cannot load the FrmLicenseManager without handle (e.g. invokerequired)
            IntPtr handle = this.Handle;
            // The loading panel stays on top of pnlLicenseRoot until MyPanelDepolment hides it.
            pnlLoading.BringToFront();

            // cannot load the ListMenuControl without handle (e.g. invokerequired)
            IntPtr menuHandle = this.cmMenu.Handle;

            // A WinForms timer raises Tick through the message loop, so the first tick comes about
            // 1000 ms after the loop starts, and the window can paint before the blocking
            // connection and license work begins.
            timer1.Interval = 1000;
            timer1.Start();

            // Subscribing after Start still catches the first tick, because no tick can be
            // processed until this thread returns to the message loop.
            timer1.Tick += Timer_AfterStartTick;
        }

        /// <summary>
        /// The arguments are only stored here; the first timer tick interprets them.
        /// </summary>
        public FrmLicenseManager(string[] cmdArgsInt)
            : this()
        {
            // the command line arguments are loaded later
            commandArgsInternal = cmdArgsInt;
        }

        /// <summary>
        /// Chains with an empty argument array, so the product comes only from inConnection. The
        /// timer is already running after the chained constructor, but its tick cannot run before
        /// this body finishes, so localConnection is set in time.
        /// </summary>
        public FrmLicenseManager(ALVORIA.CrmDataProvider.ManagedConnection inConnection)
            : this(new string[0])
        {
            pnlLoading.BringToFront();
            mySelectedSettings = null;
            newLicenseKey = string.Empty;
            newLicenseSerial = string.Empty;
            mySelectedMenuItem = null;
            thisLicenseResult = null;

            localConnection = inConnection;
        }

        private void Window_Load(object sender, EventArgs e)
        {
        }
        #endregion

        #region Formular Events
        /// <summary>
        /// Starts the entire load sequence on the UI thread.
        /// </summary>
        void Timer_AfterStartTick(object sender, EventArgs e)
        {
            // The timer is stopped first because the load calls Application.DoEvents, which could
            // otherwise process further ticks and start the load again.
            timer1.Stop(); // do this only once!

            progressBar1.Value = 15;
            InitProductListOfAllInstalledDPCrmProducts();
        }

        /// <summary>
        /// Runs in a fixed order. It resolves the connection and preferred settings, builds the
        /// menu (which may set myStartMenuItem and fills mySelectedSettings if it is still null),
        /// closes any splash screen, selects the start item and resets the connection's license
        /// info.
        /// </summary>
        private void InitProductListOfAllInstalledDPCrmProducts()
        {
            ALVORIA.CrmDataProvider.Titan.Settings.SettingsEntity licenseSettings;
            licenseSettings = FindLicensedProduct(commandArgsInternal);
            UIController.Instance.DefaultDebugger.Information("Licensed product entity found");

            // If this is null, the menu build later sets it to the first qualifying entity, and
            // that entity's product then decides the start item.
            mySelectedSettings = licenseSettings;
            UIController.Instance.DefaultDebugger.Information("Licensed product entity found2");

            UIController.Instance.DefaultDebugger.Information("Initialisation License Panel");
            IntPortalUserListMenu();
            UIController.Instance.DefaultDebugger.Information("Licensed product entity found2");

            // Close Splashscreen if exists
            try
            {
                // The splash screen may not exist at this point, so a failure here is ignored.
                ALVORIA.CrmDataProvider.Helper.SplashScreen.CloseForm();
            }
            catch { }

            // myStartMenuItem is null when the menu build added no item; the selection steps are
            // then skipped.
            if (myStartMenuItem != null)
            {
                try
                {
                    // The item is marked selected and the queue is pumped so the menu can repaint.
                    // The select handler then loads the panel, and UpdateMenuItemVisualInformation
                    // hides the loading panel.
                    myStartMenuItem.IsSelected = true;
                    Application.DoEvents();
                    ButtonSelectProduct_Click(myStartMenuItem);
                    Application.DoEvents();
                    UpdateMenuItemVisualInformation();
                }
                catch { }
            }

            UIController.Instance.CrmConnection.ResetCrmLicenseInfo();
        }

        /// <summary>
        /// Maps the first argument to a product, sets UIController.Instance.CrmConnection and
        /// returns that product's settings entity. It returns null when no connection could be
        /// made. When the product stays None, it returns the default value and no settings are
        /// retrieved.
        /// </summary>
        private ALVORIA.CrmDataProvider.Titan.Settings.SettingsEntity FindLicensedProduct(string[] commandLine)
        {
            var stdebug = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive ? UIController.Instance.Debugger.StartMemberDebugging("FrmLicenseManager::FindLicensedProduct") : null;

            string licensedProd = string.Empty;

            // - Command Line parameter searching
            // ----
            if (commandLine.Length >= 1)
            {
                licensedProd = commandLine[0];
            }

            var foundSettings = default(ALVORIA.CrmDataProvider.Titan.Settings.SettingsEntity);

            var prodValue = ALVORIA.CrmDataProvider.Titan.Settings.eProduct.None;

            // The comparison is case-insensitive through ToUpper, and some products have two
            // aliases. Example: "docscan" becomes "DOCSCAN" and maps to DocumentEingangsScan, the
            // same as "DocumentEingangsScan". An unknown value or a missing argument leaves None.
            switch (licensedProd.ToUpper())
            {
                case "RECORDMANAGER":
                case "UPDATE":
                    prodValue = ALVORIA.CrmDataProvider.Titan.Settings.eProduct.RecordManager;
                    break;
                case "DOCFLOW":
                    prodValue = CrmDataProvider.Titan.Settings.eProduct.Docflow;
                    break;
                case "TITAN":
                    prodValue = CrmDataProvider.Titan.Settings.eProduct.Titan;
                    break;
                case "DIGITALREGISTRATURE":
                    prodValue = CrmDataProvider.Titan.Settings.eProduct.DigitalRegistratur;
                    break;
                case "DOCSCAN":
                case "DOCUMENTEINGANGSSCAN":
                    prodValue = CrmDataProvider.Titan.Settings.eProduct.DocumentEingangsScan;
                    break;
                case "KANZLEIEBEWEIS":
                    prodValue = CrmDataProvider.Titan.Settings.eProduct.KanzleieBeweis;
                    break;
                case "DALUPDATE":
                    prodValue = CrmDataProvider.Titan.Settings.eProduct.DalCrmDataProviderUpdate;
                    break;
                case "AQAB":
                    prodValue = CrmDataProvider.Titan.Settings.eProduct.AQAB;
                    break;
                case "KMDOCEX":
                    prodValue = CrmDataProvider.Titan.Settings.eProduct.KMDocEx;
                    break;
                case "BELEGERKENNUNG":
                    prodValue = CrmDataProvider.Titan.Settings.eProduct.Belegerkennung;
                    break;
                case "FAMOUSFOUR":
                    prodValue = CrmDataProvider.Titan.Settings.eProduct.FamousFour;
                    break;
            }

            // A supplied connection takes precedence: its Product replaces whatever the command
            // line resolved.
            if (localConnection != null)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && stdebug != null)
                {
                    stdebug.Information("Having localConnection: " + localConnection.Product);
                }

                UIController.Instance.CrmConnection = localConnection;
                prodValue = localConnection.Product;
            }
            else
            {
                // SetManagedConnection returns null for None and on any failure. The None case is
                // handled by the branch below.
                UIController.Instance.CrmConnection = SetManagedConnection(prodValue);
            }

            // With no product known, a connection for None is requested and the user picks the
            // target in the connection dialog.
            if (prodValue == ALVORIA.CrmDataProvider.Titan.Settings.eProduct.None)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && stdebug != null)
                {
                    stdebug.Information("Get first connection by user dialog");
                }

                UIController.Instance.CrmConnection = ALVORIA.CrmDataProvider.ManagedConnection.GetManagedConnection(prodValue, ALVORIA.CrmDataProvider.Titan.Settings.eProductType.ProductEdition);

                var connPar = UIController.Instance.CrmConnection.ShowConnectionDialog(false);
                UIController.Instance.CrmConnection.ResetConnection(connPar);
            }

            // Exit only posts the shutdown request, so this method still returns null to its
            // caller.
            if (UIController.Instance.CrmConnection == null)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && stdebug != null)
                {
                    stdebug.Information("No Connection has been made, close");
                }

                MessageBox.Show("Default-Verbindung kann nicht hergestellt werden.", "Lizenzverwaltung");
                Application.Exit();

                return null;
            }

            // - Refresh connection via init object
            // ----
            CrmDataProvider.ManagedConnection.Instance.ResetConnection();

            try
            {
                var locationOfExeAssembly = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.Name, string.Empty).TrimEnd('\\');
                ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive = true;
            }
            catch { }

            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && stdebug != null)
            {
                stdebug.Information("Connected, download live metadata");
            }

            // Settings are only fetched for a resolved product; otherwise foundSettings keeps its
            // default value.
            if (prodValue != ALVORIA.CrmDataProvider.Titan.Settings.eProduct.None)
            {
                foundSettings = ALVORIA.CrmDataProvider.Titan.Settings.SettingsEntity.RetrieveSettingsEntity(prodValue, ALVORIA.CrmDataProvider.Titan.Settings.eProductType.ProductEdition, UIController.Instance.CrmConnection, false, false);
            }

            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && stdebug != null)
            {
                stdebug.Information("Metadata loaded");
            }

            // close splash form
            ALVORIA.CrmDataProvider.Helper.SplashScreen.CloseForm();

            return foundSettings;
        }

        /// <summary>
        /// Returns null for None, and also when creating the connection, showing the dialog or
        /// resetting throws. The inner catch swallows those failures, so the outer catch only
        /// covers exceptions thrown outside the inner try.
        /// </summary>
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("SetManagedConnection")]
        private static ALVORIA.CrmDataProvider.ManagedConnection SetManagedConnection(ALVORIA.CrmDataProvider.Titan.Settings.eProduct connectToProduct)
        {
            var stdebug = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive ? UIController.Instance.Debugger.StartMemberDebugging("FrmLicenseManager::SetManagedConnection") : null;

            try
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && stdebug != null)
                {
                    stdebug.Information("Connection setup");
                }

                if (connectToProduct == ALVORIA.CrmDataProvider.Titan.Settings.eProduct.None)
                    return null;

                try
                {
                    var conn = ALVORIA.CrmDataProvider.ManagedConnection.GetManagedConnection(connectToProduct, ALVORIA.CrmDataProvider.Titan.Settings.eProductType.ProductEdition);

                    // The dialog is seeded with the connection's current InitParameters, and the
                    // returned parameters are applied through ResetConnection before the
                    // connection is handed back.
                    var initPar = conn.ShowConnectionDialog(false, conn.InitParameters, true, false);
                    conn.ResetConnection(initPar);

                    return conn;
                }
                catch
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && stdebug != null)
                {
                    stdebug.Error(ex);
                    for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    {
                        stdebug.InnerError(inner);
                    }
                    stdebug.LastException = ex;
                }

                // When ThrowOnException is set, the exception propagates to the caller after it
                // has been logged.
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException)
                    throw ex;

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && stdebug != null)
                {
                    stdebug.Information("Abgebrochen");
                }
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && stdebug != null)
                {
                    stdebug.StopMemberDebugging();
                }
            }

            return null;
        }

        // just reset the license panel for content, no additional
        private void UpdateLicensePanel()
        {
            UIController.Instance.DefaultDebugger.Information("Initialisation license info dlg");
            // - License Panel Creation
            ucLicenseInfo1 = new ALVORIA.CrmDataProvider.UserControls.ucLicenseInfo();

            UIController.Instance.DefaultDebugger.Information("Initialisation license info dlg done");

            ucLicenseInfo1.Dock = DockStyle.Top;
            // The translator comes from the shared ManagedConnection instance, so the connection
            // must be constructible at this point.
            ucLicenseInfo1.LocalTranslator = ALVORIA.CrmDataProvider.ManagedConnection.Instance.DefaultTranslator;
            ucLicenseInfo1.Location = new System.Drawing.Point(0, 0);
            ucLicenseInfo1.Name = "ucLicenseInfo1";
            ucLicenseInfo1.Size = new System.Drawing.Size(603, 470);
            ucLicenseInfo1.TabIndex = 22;
            ucLicenseInfo1.Visible = true;
            ucLicenseInfo1.BorderStyle = BorderStyle.None;

            pnlLicenseInfo.Controls.Add(ucLicenseInfo1);

            // Removing before adding keeps exactly one subscription on this instance.
            ucLicenseInfo1.OnRefreshRequired -= new EventHandler(ucLicenseInfo1_OnRefreshRequired);
            ucLicenseInfo1.OnRefreshRequired += new EventHandler(ucLicenseInfo1_OnRefreshRequired);
        }

        /// <summary>
        /// A refresh request from the info panel re-checks the selected item with a settings
        /// refresh, just like the footer button.
        /// </summary>
        void ucLicenseInfo1_OnRefreshRequired(object sender, EventArgs e)
        {
            ButtonGetLicenseUpdate_Click(null, null);
        }

        // search license for all products and bind an appropriate Portal user account
        private void InitProductMenu(IEnumerable<ListMenuItem> menuItems)
        {
            try
            {
                // InvokeRequired required compares the thread ID of the
                // calling thread to the thread ID of the creating thread.
                // If these threads are different, it returns true.
                if (this.cmMenu.InvokeRequired)
                {
                    ListItemsInvoker runDelegate = new ListItemsInvoker(InitProductMenu);
                    this.cmMenu.Invoke(runDelegate, new object[] { menuItems });
                    return;
                }

                // The items come from overallMenuItem.Values, so they are added in that
                // dictionary's enumeration order, not in the sorted order in which the entities
                // were checked.
                foreach (var menuItem in menuItems)
                {
                    this.cmMenu.AddItem(menuItem);
                }
            }
            catch { }
        }

        /// <summary>
        /// Expects an object array whose first element is the item sequence. It re-checks each item
        /// without a cache refresh and sets ImageIndex as follows: valid gives 0, valid with
        /// expired maintenance gives 3, invalid gives 1, expired trial gives 2, and active trial
        /// gives 3. Any other state leaves the index unchanged.
        /// </summary>
        public void UpdateIcon(object parameters)
        {
            var menuItems = (parameters as object[])[0] as IEnumerable<ListMenuItem>;

            foreach (var menuItem in menuItems)
            {
                var licenseResultTmp = this.CheckLicense((menuItem.Tag as SettingsHolder).GetEntity(), false);

                if (licenseResultTmp.LicenseState == ALVORIA.CrmDataProvider.Licensing.LicenseResult.eLicenseStates.valid)
                {
                    if (licenseResultTmp.MaintainanceExpired)
                    {
                        menuItem.InvokeIfRequired(n => n.ImageIndex = 3);
                    }
                    else
                    {
                        menuItem.InvokeIfRequired(n => n.ImageIndex = 0);
                    }
                }
                else if (licenseResultTmp.LicenseState == ALVORIA.CrmDataProvider.Licensing.LicenseResult.eLicenseStates.invalid)
                {
                    menuItem.InvokeIfRequired(n => n.ImageIndex = 1);
                }
                else if (licenseResultTmp.LicenseState == ALVORIA.CrmDataProvider.Licensing.LicenseResult.eLicenseStates.trial)
                {
                    if (licenseResultTmp.TrialExpired)
                    {
                        menuItem.InvokeIfRequired(n => n.ImageIndex = 2);
                    }
                    else
                    {
                        menuItem.InvokeIfRequired(n => n.ImageIndex = 3);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the loading panel and raises the license area on the panel's thread; failures are
        /// ignored.
        /// </summary>
        private void UpdateMenuItemVisualInformation()
        {
            try
            {
                this.pnlLoading.InvokeIfRequired<Panel>(MyPanelDepolment);
            }
            catch { }
        }

        /// <summary>
        /// Chooses which assembly's version the license check sees, then runs CheckLicenseLM for
        /// the entity. It returns null if the check throws, so callers must allow a null result.
        /// </summary>
        private ALVORIA.CrmDataProvider.Licensing.LicenseResult CheckLicense(ALVORIA.CrmDataProvider.Titan.Settings.SettingsEntity item, bool refreshSettingsCache)
        {
            Assembly assm = null;
            try
            {
                // Example: an install path of C:\P\ is trimmed to C:\P, and a relative path of
                // \bin\a.dll is trimmed to bin\a.dll, so Path.Combine gives C:\P\bin\a.dll. That
                // file is loaded reflection-only, which is enough to read its version without
                // running it.
                string oldLocation = CrmDataProvider.DPController.DPRegistryController.ApplicationInstallationPathByProduct(item.Product, CrmDataProvider.Titan.Settings.eProductType.ProductEdition).TrimEnd('\\');
                if (CrmDataProvider.Titan.Settings.SettingsEntity.ProductVersionAssembliesRelativeLocation.ContainsKey(item.Product))
                {
                    assm = Assembly.ReflectionOnlyLoadFrom(System.IO.Path.Combine(oldLocation, CrmDataProvider.Titan.Settings.SettingsEntity.ProductVersionAssembliesRelativeLocation[item.Product].TrimStart('\\')));
                }
                else
                {
                    assm = Assembly.GetExecutingAssembly();
                }
            }
            catch (Exception)
            {
                // Any failure, such as a missing install path or file, falls back to the executing
                // assembly.
                assm = Assembly.GetExecutingAssembly();
            }

            try
            {
                // The connection's cached license is reset before each check, so the result
                // reflects the entity passed in.
                UIController.Instance.CrmConnection.ResetLicense();

                // Only refresh requests re-read the entity; the menu build uses the cached
                // settings for speed.
                if (refreshSettingsCache)
                    item.Refresh();

                // Takes the first cached entity whose "standard" flag is true; a missing flag
                // counts as true, so the first unflagged entity also qualifies.
                var tmp = item.SettingsCache.Entities.Where(x => x.GetAttributeValue<bool?>("standard").GetValueOrDefault(true)).FirstOrDefault();

                // Note: We have to give the general application version assembly (not the licximpost assembl) to always get the release build version
                return UIController.Instance.CrmConnection.CheckLicenseLM(item.Product, assm, tmp?.GetAttributeValue<string>("new_productversion_cr218_file") ?? "null", item);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Puts a state overlay on the item's three images. A null result leaves the item
        /// untouched. The overlay is keyIconBlue by default; valid with expired maintenance and an
        /// active trial use keyIconError; invalid and an expired trial use keyIconGreen.
        /// </summary>
        private void UpdateMenuItemLicense(ALVORIA.CrmDataProvider.ListMenuControl.ListMenuItem item, ALVORIA.CrmDataProvider.Licensing.LicenseResult licenseResultTmp)
        {
            if (licenseResultTmp != null)
            {
                System.Drawing.Image imageOverlay = keyIconBlue;
                if (licenseResultTmp.LicenseState == CrmDataProvider.Licensing.LicenseResult.eLicenseStates.valid)
                {
                    if (licenseResultTmp.MaintainanceExpired)
                    {
                        imageOverlay = keyIconError;
                    }
                }
                else if (licenseResultTmp.LicenseState == CrmDataProvider.Licensing.LicenseResult.eLicenseStates.invalid)
                {
                    imageOverlay = keyIconGreen;
                }
                else if (licenseResultTmp.LicenseState == CrmDataProvider.Licensing.LicenseResult.eLicenseStates.trial)
                {
                    if (licenseResultTmp.TrialExpired)
                    {
                        imageOverlay = keyIconGreen;
                    }
                    else
                    {
                        imageOverlay = keyIconError;
                    }
                }

                if (imageOverlay != null)
                {
                    // A scale factor of 1 keeps the size and only passes the image through the
                    // bicubic resize.
                    imageOverlay = ALVORIA.CrmDataProvider.Graphics.ImageHelper.ResizeHQ(imageOverlay, 1f, InterpolationMode.HighQualityBicubic);

                    var productType = (item.Tag as SettingsHolder).GetEntity().Product;
                    var backImage = ALVORIA.LicenseManager.Controller.RessourceController.GetImage(productType.ToString());
                    // If no "_Spot" resource exists, the lookup below throws and the hover and
                    // selected images fall back to the base image.
                    var frontImage = backImage;
                    try
                    {
                        productType = (item.Tag as SettingsHolder).GetEntity().Product;
                        frontImage = ALVORIA.LicenseManager.Controller.RessourceController.GetImage(productType.ToString() + "_Spot");
                    }
                    catch { }

                    // The overlay's top-left corner sits 18 pixels right of and 18 pixels below
                    // the icon's top-left corner.
                    var pointToOverlay = new Point(18, 18);

                    // Selection is cleared while the three images are replaced and is then
                    // restored to its earlier value.
                    var selected = item.IsSelected;
                    item.IsSelected = false;

                    item.Image = backImage.OverlayWith(imageOverlay, pointToOverlay);
                    item.ImageHoover = frontImage.OverlayWith(imageOverlay, pointToOverlay);
                    item.ImageSelected = frontImage.OverlayWith(imageOverlay, pointToOverlay);

                    item.IsSelected = selected;
                }
            }
        }

        /// <summary>
        /// Loads all settings entities from the shared connection, checks each license and builds
        /// one menu item per ProductEdition product. It also fills foundProductTypes and
        /// overallMenuItem, sets myStartMenuItem, and may set mySelectedSettings. Any exception
        /// ends the whole build and is only logged, unless ThrowOnException is set.
        /// </summary>
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("FindInstalledProducts")]
        private void IntPortalUserListMenu()
        {
            var st = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive ? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("FrmLicenseManager::IntPortalUserListMenu") : null;

            try
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                {
                    st.Information("Connected to CRM User: " + ALVORIA.CrmDataProvider.ManagedConnection.Instance.InitParameters.ActiveProfile);
                }

                List<string> installedBaseProductsList = new List<string>();

                installedBaseProductsList.Add("title");
                installedBaseProductsList.Add("RecordManager");
                installedBaseProductsList.Add("Docflow");
                installedBaseProductsList.Add("isimportedliclicense");

                var installedBaseProducts = ALVORIA.CrmDataProvider.Titan.Settings.SettingsEntity.Items(ALVORIA.CrmDataProvider.ManagedConnection.Instance, false, false, null, null, installedBaseProductsList);

                // The count starts at 40 and rises by 15 per built item, capped at 90: after four
                // items it goes 55, 70, 85, 90.
                var counter = 40;

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                {
                    st.Information("Reading Account-Product list for user configuration");
                }

                // Counts the menu items that were fully built; the steps after the loop depend on
                // whether it is zero.
                int firstFree = 0;

                // Keys are the product name followed by the entity key, so iteration is
                // alphabetical. Docflow entities are keyed under the RecordManager name, so they
                // sort among the RecordManager entries. A repeated key makes Add throw, which ends
                // the whole build in the outer catch.
                SortedDictionary<string, ALVORIA.CrmDataProvider.Titan.Settings.SettingsEntity> foundSettings = new SortedDictionary<string, ALVORIA.CrmDataProvider.Titan.Settings.SettingsEntity>();

                foreach (var item in installedBaseProducts)
                {
                    if (item.Product == ALVORIA.CrmDataProvider.Titan.Settings.eProduct.Docflow)
                    {
                        foundSettings.Add(ALVORIA.CrmDataProvider.Titan.Settings.eProduct.RecordManager.ToString() + item.SettingsEntityKey.ToString(), item);
                    }
                    else
                    {
                        foundSettings.Add(item.Product + item.SettingsEntityKey.ToString(), item);
                    }
                }

                foreach (var item in foundSettings.Values)
                {
                    // Pumps messages between the blocking license checks so the window stays
                    // responsive while the loading panel is shown.
                    System.Windows.Forms.Application.DoEvents();
                    var tmpLicenseResult = CheckLicense(item, false);

                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                    {
                        st.Information("LicenseChange1:" + item.Product);
                    }

                    // Only product editions become menu items; the ManagedConnection and Internal
                    // entries are checked but skipped.
                    if (item.ProductType == CrmDataProvider.Titan.Settings.eProductType.ProductEdition && item.Product != CrmDataProvider.Titan.Settings.eProduct.ManagedConnection && item.Product != CrmDataProvider.Titan.Settings.eProduct.Internal)
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                        {
                            st.Information("LicenseChange1-Found");
                        }

                        try
                        {
                            var tag = new SettingsHolder();

                            var img = ALVORIA.LicenseManager.Controller.RessourceController.GetImage(item.Product.ToString());
                            var imgHoover = img;
                            try
                            {
                                imgHoover = ALVORIA.LicenseManager.Controller.RessourceController.GetImage(item.Product.ToString() + "_Spot");
                            }
                            catch { }
                            ALVORIA.CrmDataProvider.ListMenuControl.ListMenuItem newListMenuItem = null;
                            // The menu caption is "Docflow" for Docflow, "Portal" for
                            // RecordManager, and the enum name for any other product.
                            if (item.Product == CrmDataProvider.Titan.Settings.eProduct.Docflow)
                            {
                                newListMenuItem = new CrmDataProvider.ListMenuControl.ListMenuItem("Docflow", img);
                            }
                            else if (item.Product == CrmDataProvider.Titan.Settings.eProduct.RecordManager)
                            {
                                newListMenuItem = new CrmDataProvider.ListMenuControl.ListMenuItem("Portal", img);
                            }
                            else
                            {
                                newListMenuItem = new CrmDataProvider.ListMenuControl.ListMenuItem(item.Product.ToString(), img);
                            }
                            newListMenuItem.HeaderAlignment = System.Drawing.ContentAlignment.MiddleLeft;
                            // ButtonSelectProduct_Click reads the entity from Tag and the result
                            // from Tag2. Tag2 is null when CheckLicense failed, which makes the
                            // select handler run a fresh check.
                            newListMenuItem.Tag = tag;
                            newListMenuItem.Tag2 = tmpLicenseResult;

                            newListMenuItem.Font = new Font("Arial", 9);
                            newListMenuItem.ForeColor = Color.FromArgb(50, 50, 50);

                            newListMenuItem.ImageHoover = imgHoover;
                            newListMenuItem.ImageSelected = imgHoover;

                            (newListMenuItem.Tag as SettingsHolder).SetEntity(item);

                            // The product is recorded before the dictionary add below. A product
                            // that later fails still appears in foundProductTypes, which the
                            // license file preview receives.
                            if (!foundProductTypes.Contains(item.Product))
                                foundProductTypes.Add(item.Product);

                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                            {
                                st.Information("LicenseChange1-Found-Menu-Item");
                            }

                            newListMenuItem.OnControlClicked += new CrmDataProvider.ListMenuControl.ListMenuItem.ClickEvent(ButtonSelectProduct_Click);

                            // A second entity with the same product makes Add throw. The local
                            // catch skips that entity, so it gets no menu entry and firstFree does
                            // not count it.
                            overallMenuItem.Add(item.Product, newListMenuItem);

                            this.UpdateMenuItemLicense(newListMenuItem, tmpLicenseResult);

                            // With no preset selection, the first built item's entity becomes the
                            // selection. Because duplicate products fail at the Add above, at most
                            // one item per product can become the start item.
                            if (mySelectedSettings == null)
                                mySelectedSettings = item;
                            if (mySelectedSettings.Product == item.Product)
                                myStartMenuItem = newListMenuItem;

                            counter += 15;
                            if (counter > 90)
                                counter = 90;

                            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                            {
                                st.Information("OK");
                            }

                            firstFree++;
                        }
                        catch { }
                    }
                }

                // The menu is filled only when at least one item was built; otherwise the user
                // sees a message instead.
                if (firstFree > 0)
                    InitProductMenu(overallMenuItem.Values);

                if (firstFree == 0)
                {
                    MessageBox.Show("Auf diesem System wurden keine ALVORIA-B2-Produkte gefunden oder der angemeldete Benutzer hat keine Zugriffsrechte auf die Verknüpfung der CRM-Konten zum ALVORIA-B2-Portal!" + Environment.NewLine + "Es fehlt möglicherweise ein CRM User/CompanyName Eintrag." + Environment.NewLine + "Der Verbindungsdialog erscheint, sobald Du den Lizenzmanager schließt!", "Lizenzverwaltung");
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                {
                    st.Information("Method completed");
                }
            }
            catch (Exception ex)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                {
                    st.Error(ex);
                    for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    {
                        st.InnerError(inner);
                    }
                    st.LastException = ex;
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException)
                    throw ex;

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                {
                    st.Information("Error occured");
                }
            }
            finally
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                {
                    st.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Lets the user pick a license file and preview it. If the preview confirms installation,
        /// it selects the target product's item, stores and shows the new result, and writes the
        /// license text into the selected settings. Nothing happens when no settings are selected
        /// or the dialog is cancelled.
        /// </summary>
        void ButtonSelectLicense_Click(object sender, EventArgs e)
        {
            if (mySelectedSettings == null)
                return;

            OpenFileDialog openFileDialog1 = null;
            openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Title = "Bitte wählen Sie die Lizenzinformationsdatei (xml):";
            openFileDialog1.DefaultExt = "xml";
            openFileDialog1.RestoreDirectory = false;

            // Show the Dialog.
            if (openFileDialog1.ShowDialog(this) == DialogResult.Cancel)
                return;

            try
            {
                // Set the appropriate Cursor: an hourglass.
                Cursor myCursor = Cursors.WaitCursor;
                System.Windows.Forms.Cursor.Current = myCursor;

                // newLicenseKey holds the chosen file path here, not the key; it is cleared again
                // if the preview does not install.
                newLicenseKey = openFileDialog1.FileName;
                var visualizeLicense = new FrmLicenseFilePreview(newLicenseKey, UIController.Instance.CrmConnection, foundProductTypes);
                visualizeLicense.Icon = this.Icon;
                visualizeLicense.ShowDialog();
                if (visualizeLicense.InstallLicense)
                {
                    // The product chosen in the preview indexes overallMenuItem. A product without
                    // a menu item throws KeyNotFoundException, which the empty catch below
                    // swallows.
                    this.overallMenuItem[visualizeLicense.SelectedProduct].IsSelected = true;
                    this.overallMenuItem[visualizeLicense.SelectedProduct].Tag2 = visualizeLicense.SelectedLicense;
                    this.UpdateMenuItemLicense(this.overallMenuItem[visualizeLicense.SelectedProduct], visualizeLicense.SelectedLicense);
                    // Tag2 is set before the select call, so the panel shows the previewed license
                    // rather than a fresh check.
                    this.ButtonSelectProduct_Click(this.overallMenuItem[visualizeLicense.SelectedProduct]);

                    var licenseData = visualizeLicense.LicenseInfoString;

                    if (!string.IsNullOrEmpty(licenseData))
                    {
                        this.UpdateLicensePanel(licenseData);
                    }
                }
                else
                {
                    newLicenseKey = string.Empty;
                }

                visualizeLicense = null;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Set cursor as default arrow.
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Close also raises the Closed event, whose handler calls Exit as well.
        /// </summary>
        void ButtonClose_Click(object sender, EventArgs e)
        {
            this.Close();
            Application.Exit();
        }

        /// <summary>
        /// Stores the license text in the selected entity's "title" value and marks
        /// "isimportedliclicense" as true only for a legacy license type. It then reloads the panel
        /// from a fresh check. If the static debugger holds a last exception, its message is shown
        /// first, before anything else is checked.
        /// </summary>
        private void UpdateLicensePanel(string licenseData)
        {
            mySelectedSettings.SetValue("title", licenseData);

            var tmpException = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.StaticDebugger.LastException;

            if (tmpException != null)
            {
                MessageBox.Show(tmpException.Message, "Fehler");
            }
            try
            {
                // If the license type cannot be determined, the flag keeps its earlier value,
                // because the empty catch swallows the failure.
                if (CrmDataProvider.Licensing.LicenseValidation.GetLicenseType(new ALVORIA.CrmDataProvider.Licensing.LicenseRequiredInformation() { LicenseKey = licenseData }, null) == CrmDataProvider.Licensing.LicenseResult.eLicenseType.legacyLicense)
                {
                    mySelectedSettings.SetValue("isimportedliclicense", bool.TrueString);
                }
                else
                {
                    mySelectedSettings.SetValue("isimportedliclicense", bool.FalseString);
                }
            }
            catch { }

            ButtonReset_Click(null, null);
            this.UpdateLicensePanel(mySelectedSettings);
        }

        /// <summary>
        /// The hidden Apply button is wired to this handler, and UpdateLicensePanel(string) calls
        /// it directly; it has no statements.
        /// </summary>
        void ButtonReset_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows a license result in the info panel and header logo and makes it the current result
        /// for the device dialog. If the panel assignment fails, the error is logged but the result
        /// and logo are still updated.
        /// </summary>
        private void UpdateLicensePanel(ALVORIA.CrmDataProvider.Licensing.LicenseResult licenseResult)
        {
            UIController.Instance.DefaultDebugger.Information("Update license panel");
            try
            {
                ucLicenseInfo1.LicenseResult = licenseResult;
            }
            catch (Exception ex)
            {
                UIController.Instance.DefaultDebugger.Error("License info could not be displayed", ex);
            }

            thisLicenseResult = licenseResult;
            if (licenseResult.LicenseState == CrmDataProvider.Licensing.LicenseResult.eLicenseStates.trial || licenseResult.TrialExpired)
            {
                // The logo resource name is "Logo_" plus the product name, so a ProductName of
                // Titan looks up "Logo_Titan".
                pbBxProgramVersion.Image = ALVORIA.LicenseManager.Controller.RessourceController.GetImage("Logo_" + licenseResult.ProductName);
                return;
            }

            pbBxProgramVersion.Image = ALVORIA.LicenseManager.Controller.RessourceController.GetImage("Logo_" + licenseResult.ProductName);
        }
        #endregion

        /// <summary>
        /// Both the footer button and the info panel's refresh request land here. It re-checks the
        /// selected item with a settings refresh, stores the result in Tag2 before re-selecting so
        /// the panel shows it, and then redraws the item's overlay. Nothing happens before an item
        /// has been selected.
        /// </summary>
        void ButtonGetLicenseUpdate_Click(object sender, EventArgs e)
        {
            if (mySelectedMenuItem == null)
                return;

            var liceResult = CheckLicense((mySelectedMenuItem.Tag as SettingsHolder).GetEntity(), true);
            mySelectedMenuItem.Tag2 = liceResult;
            ButtonSelectProduct_Click(mySelectedMenuItem);
            UpdateMenuItemLicense(mySelectedMenuItem, liceResult);
        }

        #region Desgin control events
        /// <summary>
        /// Makes the clicked menu item current. It switches the shared connection's product, resets
        /// the license, and fills the panel from the item's stored result or from a fresh check.
        /// Finally it hides the loading panel and keeps the item selected. A sender that is not a
        /// ListMenuItem fails the cast and ends in the outer catch.
        /// </summary>
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("ButtonSelectProduct_Click")]
        void ButtonSelectProduct_Click(CrmDataProvider.ListMenuControl.Interfaces.IClickable sender)
        {
            var st = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive ? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("FrmLicenseManager::ButtonSelectProduct_Click") : null;
            ListMenuItem sendersItem = null;

            try
            {
                this.Cursor = Cursors.WaitCursor;
                // The info panel is hidden while it is reloaded; the finally block always shows it
                // again.
                ucLicenseInfo1.Visible = false;
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                {
                    st.Information("(Stopwatch) Blocked UI Thread by Invoke.");
                }

                sendersItem = (ListMenuItem)sender;
                if (sendersItem != null && sendersItem.Text != null)
                {
                    if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                    {
                        st.Information("(Stopwatch) Blocked UI Thread by SplashScreen.");
                    }

                    mySelectedMenuItem = sendersItem;
                    Cursor myCursor = Cursors.WaitCursor;
                    System.Windows.Forms.Cursor.Current = myCursor;

                    try
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                        {
                            st.Information("(Stopwatch) Blocked UI Thread by select handling.");
                        }

                        var setting = (sendersItem.Tag as SettingsHolder).GetEntity();
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                        {
                            st.Information("Product selected: " + setting.Product.ToString());
                        }

                        mySelectedSettings = setting;


                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                        {
                            st.Information("Proposing reset");
                        }

                        // The shared instance must point to this product before ResetLicense, so
                        // that later checks and the footer text refer to the selected product.
                        ALVORIA.CrmDataProvider.ManagedConnection.Instance.Product = mySelectedSettings.Product;
                        UIController.Instance.CrmConnection.ResetLicense();

                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                        {
                            st.Information("Lizenzinformation übertragen");
                        }

                        try
                        {
                            // Without a stored result, the fresh-check overload is used, which
                            // also sets the trial button's visibility; the stored-result path
                            // leaves that button unchanged.
                            if (sendersItem.Tag2 != null)
                            {
                                this.UpdateLicensePanel((ALVORIA.CrmDataProvider.Licensing.LicenseResult)sendersItem.Tag2);
                                lblConnectedUserInfo.Text = "Verbunden mit dem User-Benutzerkonto: " + ALVORIA.CrmDataProvider.ManagedConnection.Instance.InitParameters.OrganisationName + " auf " + ALVORIA.CrmDataProvider.ManagedConnection.Instance.InitParameters.AccessibleCrmServerName;
                            }
                            else
                            {
                                this.UpdateLicensePanel(mySelectedSettings);
                            }
                        }
                        catch { }

                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                        {
                            st.Information("Prüfung auf eingespielte Lizenzen");
                        }

                        // The loading panel is hidden here and not only at startup, so any
                        // selection reveals the license area.
                        this.UpdateMenuItemVisualInformation();

                        if (mySelectedMenuItem != null)
                            mySelectedMenuItem.IsSelected = true;
                    }
                    catch (Exception ex)
                    {
                        if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                        {
                            st.Error("(Stopwatch) Blocked UI Thread by Error.", ex);
                        }
                    }

                    System.Windows.Forms.Cursor.Current = Cursors.Default;
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                {
                    st.Information("Method completed");
                }
            }
            catch (Exception ex)
            {
                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                {
                    st.Error(ex);
                    for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    {
                        st.InnerError(inner);
                    }
                    st.LastException = ex;
                }

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException)
                    throw ex;

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                {
                    st.Information("Error occured");
                }
            }
            finally
            {
                // just make it visible again
                ucLicenseInfo1.Visible = true;
                this.Cursor = Cursors.Default;

                if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && st != null)
                {
                    st.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Closing the window ends the whole application, not just this form.
        /// </summary>
        void WindowClose(object sender, EventArgs e)
        {
            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// The trial "Update" button is wired to this handler. It opens the device dialog for the
        /// current result and reloads the panel only when the dialog reports changed devices.
        /// </summary>
        void ButtonHelp_Click(object sender, EventArgs e)
        {
            var frmDeviceLicenses = new FrmDeviceLicenses(thisLicenseResult) { Icon = this.Icon };
            frmDeviceLicenses.ShowDialog();

            if (frmDeviceLicenses.DevicesUpdated)
            {
                this.UpdateLicensePanel(mySelectedSettings);
            }
        }

        /// <summary>
        /// Runs a fresh license check for mySelectedSettings; the argument itself is not read. It
        /// picks the product's version assembly the same way CheckLicense does, calls CheckLicense
        /// rather than CheckLicenseLM, and shows the convert button only for a trial. It then
        /// updates the panel, the current result and the footer text.
        /// </summary>
        private void UpdateLicensePanel(ALVORIA.CrmDataProvider.Titan.Settings.SettingsEntity newSettings)
        {
            Assembly assm = null;
            try
            {
                string oldLocation = CrmDataProvider.DPController.DPRegistryController.ApplicationInstallationPathByProduct(mySelectedSettings.Product, CrmDataProvider.Titan.Settings.eProductType.ProductEdition).TrimEnd('\\');
                if (CrmDataProvider.Titan.Settings.SettingsEntity.ProductVersionAssembliesRelativeLocation.ContainsKey(mySelectedSettings.Product))
                {
                    assm = Assembly.ReflectionOnlyLoadFrom(System.IO.Path.Combine(oldLocation, CrmDataProvider.Titan.Settings.SettingsEntity.ProductVersionAssembliesRelativeLocation[mySelectedSettings.Product].TrimStart('\\')));
                }
                else
                {
                    assm = Assembly.GetExecutingAssembly();
                }
            }
            catch (Exception ex2)
            {
                assm = Assembly.GetExecutingAssembly();
                UIController.Instance.DefaultDebugger.Information("Environment_Exception: " + ex2.ToString());
            }

            UIController.Instance.CrmConnection.ResetLicense();
            var newLicenseResult = UIController.Instance.CrmConnection.CheckLicense(mySelectedSettings.Product, assm);
            thisLicenseResult = newLicenseResult;
            UIController.Instance.DefaultDebugger.Information("Load Assembly: " + Assembly.GetExecutingAssembly().ToString());

            btnConvertInFullLicense.Visible = newLicenseResult.LicenseState == CrmDataProvider.Licensing.LicenseResult.eLicenseStates.trial;

            this.UpdateLicensePanel(newLicenseResult);
            lblConnectedUserInfo.Text = "Verbunden mit dem User-Benutzerkonto: " + ALVORIA.CrmDataProvider.ManagedConnection.Instance.InitParameters.OrganisationName + " auf " + ALVORIA.CrmDataProvider.ManagedConnection.Instance.InitParameters.AccessibleCrmServerName;
        }
        #endregion

        #region Generated Form Designer Code

        #region Private Class Methods

        /// <summary>
        /// components owns imageList1 and timer1, so disposing it releases both along with the
        /// form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the handlers: Apply goes to ButtonReset_Click, the trial
        /// button to ButtonHelp_Click, the open-file button to ButtonSelectLicense_Click, the
        /// footer icon button to ButtonGetLicenseUpdate_Click, and Closed to WindowClose. Docking
        /// follows reverse add order, so the header and footer bands take the full width first,
        /// then the menu docks left and the main area fills the rest. pnlLoading and pnlLicenseRoot
        /// both fill the main area, and whichever is in front is the one visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLicenseManager));
            this.customBorderPanel2 = new ALVORIA.CrmDataProvider.UserControls.CustomBorderPanel();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnLicenseApply = new System.Windows.Forms.Button();
            this.ButtonClose = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.pnlMenu = new System.Windows.Forms.Panel();
            this.cmMenu = new ALVORIA.CrmDataProvider.ListMenuControl.ListMenuControl();
            this.pnlMainArea = new System.Windows.Forms.Panel();
            this.pnlLoading = new System.Windows.Forms.Panel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lblLoading = new System.Windows.Forms.Label();
            this.pnlLicenseRoot = new System.Windows.Forms.Panel();
            this.pnlLicense = new System.Windows.Forms.Panel();
            this.pnlLicenseContent = new System.Windows.Forms.Panel();
            this.pnlLicenseInfo = new System.Windows.Forms.Panel();
            this.btnConvertInFullLicense = new System.Windows.Forms.Button();
            this.pnlLicenseToolBar = new System.Windows.Forms.Panel();
            this.pnlLicenseAddon_Inner = new System.Windows.Forms.Panel();
            this.txtBxLicenseKey = new System.Windows.Forms.TextBox();
            this.pnlLicenseAddon_Button = new System.Windows.Forms.Panel();
            this.btnLicenseAddon_Open = new System.Windows.Forms.Button();
            this.pnlLicenseAddon_Label = new System.Windows.Forms.Panel();
            this.lblSelectAddon = new System.Windows.Forms.Label();
            this.pnlLicenseFooter = new System.Windows.Forms.Panel();
            this.pnlLicenseFooter_Inner = new System.Windows.Forms.Panel();
            this.lblConnectedUserInfo = new System.Windows.Forms.Label();
            this.btnLicenseHelp = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.customBorderPanel1 = new ALVORIA.CrmDataProvider.UserControls.CustomBorderPanel();
            this.pnlImageInfo = new System.Windows.Forms.Panel();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblNewProductProgramInfo = new System.Windows.Forms.Label();
            this.pnlLogo = new System.Windows.Forms.Panel();
            this.pbBxProgramVersion = new System.Windows.Forms.PictureBox();
            this.customBorderPanel2.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.pnlMenu.SuspendLayout();
            this.cmMenu.SuspendLayout();
            this.pnlMainArea.SuspendLayout();
            this.pnlLoading.SuspendLayout();
            this.pnlLicenseRoot.SuspendLayout();
            this.pnlLicense.SuspendLayout();
            this.pnlLicenseContent.SuspendLayout();
            this.pnlLicenseInfo.SuspendLayout();
            this.pnlLicenseToolBar.SuspendLayout();
            this.pnlLicenseAddon_Inner.SuspendLayout();
            this.pnlLicenseAddon_Button.SuspendLayout();
            this.pnlLicenseAddon_Label.SuspendLayout();
            this.pnlLicenseFooter_Inner.SuspendLayout();
            this.customBorderPanel1.SuspendLayout();
            this.pnlImageInfo.SuspendLayout();
            this.pnlLogo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbBxProgramVersion)).BeginInit();
            this.SuspendLayout();
            //
            // customBorderPanel2
            //
            this.customBorderPanel2.BackColor = System.Drawing.Color.White;
            this.customBorderPanel2.Border = ALVORIA.CrmDataProvider.UserControls.CustomBorderPanel.eBorder.Top;
            this.customBorderPanel2.BorderColor = System.Drawing.Color.Gray;
            this.customBorderPanel2.Controls.Add(this.pnlButtons);
            this.customBorderPanel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.customBorderPanel2.Location = new System.Drawing.Point(0, 673);
            this.customBorderPanel2.Name = "customBorderPanel2";
            this.customBorderPanel2.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.customBorderPanel2.Size = new System.Drawing.Size(1056, 40);
            this.customBorderPanel2.TabIndex = 3;
            //
            // pnlButtons
            //
            this.pnlButtons.Controls.Add(this.btnLicenseApply);
            this.pnlButtons.Controls.Add(this.ButtonClose);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlButtons.Location = new System.Drawing.Point(825, 1);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(231, 39);
            this.pnlButtons.TabIndex = 0;
            //
            // btnLicenseApply
            //
            this.btnLicenseApply.BackColor = System.Drawing.Color.White;
            this.btnLicenseApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLicenseApply.Font = new System.Drawing.Font("Arial", 10F);
            this.btnLicenseApply.ForeColor = System.Drawing.Color.Black;
            this.btnLicenseApply.Location = new System.Drawing.Point(9, 6);
            this.btnLicenseApply.Name = "btnLicenseApply";
            this.btnLicenseApply.Size = new System.Drawing.Size(104, 28);
            this.btnLicenseApply.TabIndex = 3;
            this.btnLicenseApply.Text = "Übernehmen";
            this.btnLicenseApply.UseVisualStyleBackColor = false;
            this.btnLicenseApply.Visible = false;
            this.btnLicenseApply.Click += new System.EventHandler(this.ButtonReset_Click);
            //
            // ButtonClose
            //
            this.ButtonClose.BackColor = System.Drawing.Color.White;
            this.ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonClose.Font = new System.Drawing.Font("Arial", 10F);
            this.ButtonClose.ForeColor = System.Drawing.Color.Black;
            this.ButtonClose.Location = new System.Drawing.Point(119, 6);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new System.Drawing.Size(104, 28);
            this.ButtonClose.TabIndex = 2;
            this.ButtonClose.Text = "Beenden";
            this.ButtonClose.UseVisualStyleBackColor = false;
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            //
            // imageList1
            //
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "Renmelix_klein_c.gif");
            //
            // pnlMenu
            //
            this.pnlMenu.Controls.Add(this.cmMenu);
            this.pnlMenu.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlMenu.Location = new System.Drawing.Point(0, 80);
            this.pnlMenu.Name = "pnlMenu";
            this.pnlMenu.Size = new System.Drawing.Size(284, 593);
            this.pnlMenu.TabIndex = 5;
            //
            // cmMenu
            //
            this.cmMenu.AlignTextWithImage = true;
            this.cmMenu.Border = ALVORIA.CrmDataProvider.ListMenuControl.ListMenuControl.eBorder.Right;
            this.cmMenu.BorderColor = System.Drawing.Color.Gray;
            this.cmMenu.Caption = "Produktverzeichnis";
            this.cmMenu.CaptionAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmMenu.CaptionBackground = System.Drawing.Color.WhiteSmoke;
            this.cmMenu.CaptionForeColor = System.Drawing.Color.Black;
            this.cmMenu.DisableIcons = false;
            this.cmMenu.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmMenu.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(121)))), ((int)(((byte)(174)))));
            this.cmMenu.FullRowSelect = true;
            this.cmMenu.IndicatorColor = System.Drawing.Color.DarkGray;
            this.cmMenu.IndicatorTextColor = System.Drawing.Color.WhiteSmoke;
            this.cmMenu.Location = new System.Drawing.Point(0, 0);
            this.cmMenu.MultiSelect = false;
            this.cmMenu.Name = "cmMenu";
            this.cmMenu.Padding = new System.Windows.Forms.Padding(1);
            this.cmMenu.PreferredItemSize = 48;
            this.cmMenu.RequiresValidation = false;
            this.cmMenu.SelectedColor = System.Drawing.Color.DimGray;
            this.cmMenu.SelectedTextColor = System.Drawing.Color.White;
            this.cmMenu.SelectOnMouseUp = false;
            this.cmMenu.Size = new System.Drawing.Size(284, 593);
            this.cmMenu.TabIndex = 0;
            //
            // cmMenu.WorkingArea
            //
            this.cmMenu.WorkingArea.AutoScroll = true;
            this.cmMenu.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this.cmMenu.WorkingArea.Location = new System.Drawing.Point(1, 46);
            this.cmMenu.WorkingArea.Margin = new System.Windows.Forms.Padding(104638632, 0, 104638632, 0);
            this.cmMenu.WorkingArea.Name = "cmMenu.WorkingArea";
            this.cmMenu.WorkingArea.Size = new System.Drawing.Size(282, 546);
            this.cmMenu.WorkingArea.TabIndex = 1;
            //
            // pnlMainArea
            //
            this.pnlMainArea.AutoScroll = true;
            this.pnlMainArea.BackColor = System.Drawing.Color.White;
            this.pnlMainArea.Controls.Add(this.pnlLoading);
            this.pnlMainArea.Controls.Add(this.pnlLicenseRoot);
            this.pnlMainArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMainArea.Location = new System.Drawing.Point(284, 80);
            this.pnlMainArea.Name = "pnlMainArea";
            this.pnlMainArea.Size = new System.Drawing.Size(772, 593);
            this.pnlMainArea.TabIndex = 8;
            //
            // pnlLoading
            //
            this.pnlLoading.BackColor = System.Drawing.Color.White;
            this.pnlLoading.Controls.Add(this.progressBar1);
            this.pnlLoading.Controls.Add(this.lblLoading);
            this.pnlLoading.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLoading.Location = new System.Drawing.Point(0, 0);
            this.pnlLoading.Name = "pnlLoading";
            this.pnlLoading.Padding = new System.Windows.Forms.Padding(120, 0, 120, 0);
            this.pnlLoading.Size = new System.Drawing.Size(772, 593);
            this.pnlLoading.TabIndex = 27;
            //
            // progressBar1
            //
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.progressBar1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(244)))), ((int)(((byte)(244)))));
            this.progressBar1.Location = new System.Drawing.Point(120, 256);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(532, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 28;
            //
            // lblLoading
            //
            this.lblLoading.BackColor = System.Drawing.Color.White;
            this.lblLoading.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblLoading.Font = new System.Drawing.Font("Arial", 27.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLoading.ForeColor = System.Drawing.Color.Black;
            this.lblLoading.Location = new System.Drawing.Point(120, 0);
            this.lblLoading.Name = "lblLoading";
            this.lblLoading.Size = new System.Drawing.Size(532, 256);
            this.lblLoading.TabIndex = 27;
            this.lblLoading.Text = "Lade Daten...";
            this.lblLoading.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            //
            // pnlLicenseRoot
            //
            this.pnlLicenseRoot.BackColor = System.Drawing.Color.White;
            this.pnlLicenseRoot.Controls.Add(this.pnlLicense);
            this.pnlLicenseRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLicenseRoot.Location = new System.Drawing.Point(0, 0);
            this.pnlLicenseRoot.Name = "pnlLicenseRoot";
            this.pnlLicenseRoot.Padding = new System.Windows.Forms.Padding(10);
            this.pnlLicenseRoot.Size = new System.Drawing.Size(772, 593);
            this.pnlLicenseRoot.TabIndex = 0;
            //
            // pnlLicense
            //
            this.pnlLicense.BackColor = System.Drawing.Color.White;
            this.pnlLicense.Controls.Add(this.pnlLicenseContent);
            this.pnlLicense.Controls.Add(this.pnlLicenseFooter);
            this.pnlLicense.Controls.Add(this.pnlLicenseFooter_Inner);
            this.pnlLicense.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLicense.ForeColor = System.Drawing.Color.Black;
            this.pnlLicense.Location = new System.Drawing.Point(10, 10);
            this.pnlLicense.Name = "pnlLicense";
            this.pnlLicense.Size = new System.Drawing.Size(752, 573);
            this.pnlLicense.TabIndex = 9;
            //
            // pnlLicenseContent
            //
            this.pnlLicenseContent.BackColor = System.Drawing.Color.Transparent;
            this.pnlLicenseContent.Controls.Add(this.pnlLicenseInfo);
            this.pnlLicenseContent.Controls.Add(this.pnlLicenseToolBar);
            this.pnlLicenseContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLicenseContent.Location = new System.Drawing.Point(0, 29);
            this.pnlLicenseContent.Name = "pnlLicenseContent";
            this.pnlLicenseContent.Size = new System.Drawing.Size(752, 509);
            this.pnlLicenseContent.TabIndex = 2;
            //
            // pnlLicenseInfo
            //
            this.pnlLicenseInfo.AutoScroll = true;
            this.pnlLicenseInfo.BackColor = System.Drawing.Color.Transparent;
            this.pnlLicenseInfo.Controls.Add(this.btnConvertInFullLicense);
            this.pnlLicenseInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLicenseInfo.Font = new System.Drawing.Font("Arial", 8F);
            this.pnlLicenseInfo.Location = new System.Drawing.Point(0, 0);
            this.pnlLicenseInfo.Name = "pnlLicenseInfo";
            this.pnlLicenseInfo.Size = new System.Drawing.Size(752, 471);
            this.pnlLicenseInfo.TabIndex = 25;
            //
            // btnConvertInFullLicense
            //
            this.btnConvertInFullLicense.BackColor = System.Drawing.Color.White;
            this.btnConvertInFullLicense.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConvertInFullLicense.Font = new System.Drawing.Font("Arial", 10F);
            this.btnConvertInFullLicense.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnConvertInFullLicense.Location = new System.Drawing.Point(689, 436);
            this.btnConvertInFullLicense.Name = "btnConvertInFullLicense";
            this.btnConvertInFullLicense.Size = new System.Drawing.Size(104, 28);
            this.btnConvertInFullLicense.TabIndex = 25;
            this.btnConvertInFullLicense.Text = "Update";
            this.btnConvertInFullLicense.UseVisualStyleBackColor = false;
            this.btnConvertInFullLicense.Visible = false;
            this.btnConvertInFullLicense.Click += new System.EventHandler(this.ButtonHelp_Click);
            //
            // pnlLicenseToolBar
            //
            this.pnlLicenseToolBar.BackColor = System.Drawing.Color.Transparent;
            this.pnlLicenseToolBar.Controls.Add(this.pnlLicenseAddon_Inner);
            this.pnlLicenseToolBar.Controls.Add(this.pnlLicenseAddon_Button);
            this.pnlLicenseToolBar.Controls.Add(this.pnlLicenseAddon_Label);
            this.pnlLicenseToolBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlLicenseToolBar.Location = new System.Drawing.Point(0, 471);
            this.pnlLicenseToolBar.Name = "pnlLicenseToolBar";
            this.pnlLicenseToolBar.Size = new System.Drawing.Size(752, 38);
            this.pnlLicenseToolBar.TabIndex = 21;
            //
            // pnlLicenseAddon_Inner
            //
            this.pnlLicenseAddon_Inner.Controls.Add(this.txtBxLicenseKey);
            this.pnlLicenseAddon_Inner.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLicenseAddon_Inner.Location = new System.Drawing.Point(135, 0);
            this.pnlLicenseAddon_Inner.Name = "pnlLicenseAddon_Inner";
            this.pnlLicenseAddon_Inner.Padding = new System.Windows.Forms.Padding(0, 6, 0, 2);
            this.pnlLicenseAddon_Inner.Size = new System.Drawing.Size(539, 38);
            this.pnlLicenseAddon_Inner.TabIndex = 17;
            //
            // txtBxLicenseKey
            //
            this.txtBxLicenseKey.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBxLicenseKey.Location = new System.Drawing.Point(0, 6);
            this.txtBxLicenseKey.Name = "txtBxLicenseKey";
            this.txtBxLicenseKey.ReadOnly = true;
            this.txtBxLicenseKey.Size = new System.Drawing.Size(539, 29);
            this.txtBxLicenseKey.TabIndex = 15;
            //
            // pnlLicenseAddon_Button
            //
            this.pnlLicenseAddon_Button.Controls.Add(this.btnLicenseAddon_Open);
            this.pnlLicenseAddon_Button.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlLicenseAddon_Button.Location = new System.Drawing.Point(674, 0);
            this.pnlLicenseAddon_Button.Name = "pnlLicenseAddon_Button";
            this.pnlLicenseAddon_Button.Size = new System.Drawing.Size(78, 38);
            this.pnlLicenseAddon_Button.TabIndex = 16;
            //
            // btnLicenseAddon_Open
            //
            this.btnLicenseAddon_Open.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLicenseAddon_Open.Image = ((System.Drawing.Image)(resources.GetObject("btnLicenseAddon_Open.Image")));
            this.btnLicenseAddon_Open.Location = new System.Drawing.Point(11, 8);
            this.btnLicenseAddon_Open.Name = "btnLicenseAddon_Open";
            this.btnLicenseAddon_Open.Size = new System.Drawing.Size(40, 23);
            this.btnLicenseAddon_Open.TabIndex = 16;
            this.btnLicenseAddon_Open.Click += new System.EventHandler(this.ButtonSelectLicense_Click);
            //
            // pnlLicenseAddon_Label
            //
            this.pnlLicenseAddon_Label.BackColor = System.Drawing.Color.Transparent;
            this.pnlLicenseAddon_Label.Controls.Add(this.lblSelectAddon);
            this.pnlLicenseAddon_Label.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLicenseAddon_Label.Location = new System.Drawing.Point(0, 0);
            this.pnlLicenseAddon_Label.Name = "pnlLicenseAddon_Label";
            this.pnlLicenseAddon_Label.Size = new System.Drawing.Size(135, 38);
            this.pnlLicenseAddon_Label.TabIndex = 0;
            //
            // lblSelectAddon
            //
            this.lblSelectAddon.BackColor = System.Drawing.Color.Transparent;
            this.lblSelectAddon.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSelectAddon.Font = new System.Drawing.Font("Arial", 10F);
            this.lblSelectAddon.ForeColor = System.Drawing.Color.Black;
            this.lblSelectAddon.Location = new System.Drawing.Point(0, 0);
            this.lblSelectAddon.Name = "lblSelectAddon";
            this.lblSelectAddon.Size = new System.Drawing.Size(135, 38);
            this.lblSelectAddon.TabIndex = 15;
            this.lblSelectAddon.Text = "Lizenzdatei:";
            this.lblSelectAddon.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // pnlLicenseFooter
            //
            this.pnlLicenseFooter.BackColor = System.Drawing.Color.Transparent;
            this.pnlLicenseFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlLicenseFooter.Location = new System.Drawing.Point(0, 538);
            this.pnlLicenseFooter.Name = "pnlLicenseFooter";
            this.pnlLicenseFooter.Size = new System.Drawing.Size(752, 35);
            this.pnlLicenseFooter.TabIndex = 1;
            //
            // pnlLicenseFooter_Inner
            //
            this.pnlLicenseFooter_Inner.BackColor = System.Drawing.Color.Transparent;
            this.pnlLicenseFooter_Inner.Controls.Add(this.lblConnectedUserInfo);
            this.pnlLicenseFooter_Inner.Controls.Add(this.btnLicenseHelp);
            this.pnlLicenseFooter_Inner.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLicenseFooter_Inner.Location = new System.Drawing.Point(0, 0);
            this.pnlLicenseFooter_Inner.Name = "pnlLicenseFooter_Inner";
            this.pnlLicenseFooter_Inner.Size = new System.Drawing.Size(752, 29);
            this.pnlLicenseFooter_Inner.TabIndex = 0;
            //
            // lblConnectedUserInfo
            //
            this.lblConnectedUserInfo.BackColor = System.Drawing.Color.Transparent;
            this.lblConnectedUserInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblConnectedUserInfo.Font = new System.Drawing.Font("Arial", 11F);
            this.lblConnectedUserInfo.ForeColor = System.Drawing.Color.Black;
            this.lblConnectedUserInfo.Location = new System.Drawing.Point(0, 0);
            this.lblConnectedUserInfo.Name = "lblConnectedUserInfo";
            this.lblConnectedUserInfo.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.lblConnectedUserInfo.Size = new System.Drawing.Size(728, 29);
            this.lblConnectedUserInfo.TabIndex = 4;
            this.lblConnectedUserInfo.Text = "Verbunden mit dem User-Benutzerkonto: --";
            this.lblConnectedUserInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // btnLicenseHelp
            //
            this.btnLicenseHelp.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnLicenseHelp.FlatAppearance.BorderSize = 0;
            this.btnLicenseHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLicenseHelp.ImageKey = "Renmelix_klein_c.gif";
            this.btnLicenseHelp.ImageList = this.imageList1;
            this.btnLicenseHelp.Location = new System.Drawing.Point(728, 0);
            this.btnLicenseHelp.Name = "btnLicenseHelp";
            this.btnLicenseHelp.Size = new System.Drawing.Size(24, 29);
            this.btnLicenseHelp.TabIndex = 0;
            this.btnLicenseHelp.UseVisualStyleBackColor = true;
            this.btnLicenseHelp.Click += new System.EventHandler(this.ButtonGetLicenseUpdate_Click);
            //
            // customBorderPanel1
            //
            this.customBorderPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(244)))), ((int)(((byte)(244)))));
            this.customBorderPanel1.Border = ALVORIA.CrmDataProvider.UserControls.CustomBorderPanel.eBorder.Bottom;
            this.customBorderPanel1.BorderColor = System.Drawing.Color.Gray;
            this.customBorderPanel1.Controls.Add(this.pnlImageInfo);
            this.customBorderPanel1.Controls.Add(this.pnlLogo);
            this.customBorderPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.customBorderPanel1.Location = new System.Drawing.Point(0, 0);
            this.customBorderPanel1.Name = "customBorderPanel1";
            this.customBorderPanel1.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.customBorderPanel1.Size = new System.Drawing.Size(1056, 80);
            this.customBorderPanel1.TabIndex = 0;
            //
            // pnlImageInfo
            //
            this.pnlImageInfo.Controls.Add(this.lblDescription);
            this.pnlImageInfo.Controls.Add(this.lblNewProductProgramInfo);
            this.pnlImageInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlImageInfo.Location = new System.Drawing.Point(0, 0);
            this.pnlImageInfo.Name = "pnlImageInfo";
            this.pnlImageInfo.Size = new System.Drawing.Size(706, 79);
            this.pnlImageInfo.TabIndex = 1;
            //
            // lblDescription
            //
            this.lblDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescription.Font = new System.Drawing.Font("Arial", 11F);
            this.lblDescription.ForeColor = System.Drawing.Color.Black;
            this.lblDescription.Location = new System.Drawing.Point(0, 32);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(706, 47);
            this.lblDescription.TabIndex = 4;
            this.lblDescription.Text = "Diese Produktversion ist nicht betriebsbereit.";
            //
            // lblNewProductProgramInfo
            //
            this.lblNewProductProgramInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblNewProductProgramInfo.Font = new System.Drawing.Font("Arial", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNewProductProgramInfo.ForeColor = System.Drawing.Color.Black;
            this.lblNewProductProgramInfo.Location = new System.Drawing.Point(0, 0);
            this.lblNewProductProgramInfo.Name = "lblNewProductProgramInfo";
            this.lblNewProductProgramInfo.Size = new System.Drawing.Size(706, 32);
            this.lblNewProductProgramInfo.TabIndex = 3;
            this.lblNewProductProgramInfo.Text = "Lizenzverwaltung";
            //
            // pnlLogo
            //
            this.pnlLogo.Controls.Add(this.pbBxProgramVersion);
            this.pnlLogo.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlLogo.Location = new System.Drawing.Point(706, 0);
            this.pnlLogo.Name = "pnlLogo";
            this.pnlLogo.Padding = new System.Windows.Forms.Padding(0, 4, 8, 4);
            this.pnlLogo.Size = new System.Drawing.Size(350, 79);
            this.pnlLogo.TabIndex = 0;
            //
            // pbBxProgramVersion
            //
            this.pbBxProgramVersion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbBxProgramVersion.Location = new System.Drawing.Point(0, 4);
            this.pbBxProgramVersion.Name = "pbBxProgramVersion";
            this.pbBxProgramVersion.Size = new System.Drawing.Size(342, 71);
            this.pbBxProgramVersion.TabIndex = 4;
            this.pbBxProgramVersion.TabStop = false;
            //
            // FrmLicenseManager
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(8, 22);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1056, 713);
            this.Controls.Add(this.pnlMainArea);
            this.Controls.Add(this.pnlMenu);
            this.Controls.Add(this.customBorderPanel2);
            this.Controls.Add(this.customBorderPanel1);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmLicenseManager";
            this.Text = "Lizenzverwaltung";
            this.Closed += new System.EventHandler(this.WindowClose);
            this.Load += new System.EventHandler(this.Window_Load);
            this.customBorderPanel2.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.pnlMenu.ResumeLayout(false);
            this.cmMenu.ResumeLayout(false);
            this.pnlMainArea.ResumeLayout(false);
            this.pnlLoading.ResumeLayout(false);
            this.pnlLicenseRoot.ResumeLayout(false);
            this.pnlLicense.ResumeLayout(false);
            this.pnlLicenseContent.ResumeLayout(false);
            this.pnlLicenseInfo.ResumeLayout(false);
            this.pnlLicenseToolBar.ResumeLayout(false);
            this.pnlLicenseAddon_Inner.ResumeLayout(false);
            this.pnlLicenseAddon_Inner.PerformLayout();
            this.pnlLicenseAddon_Button.ResumeLayout(false);
            this.pnlLicenseAddon_Label.ResumeLayout(false);
            this.pnlLicenseFooter_Inner.ResumeLayout(false);
            this.customBorderPanel1.ResumeLayout(false);
            this.pnlImageInfo.ResumeLayout(false);
            this.pnlLogo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbBxProgramVersion)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// InvokeIfRequired calls this on the panel's thread; the panel argument is not read.
        /// </summary>
        void MyPanelDepolment(Panel panelParam)
        {
            pnlLoading.Hide();
            pnlLicenseRoot.BringToFront();
        }
        #endregion

        #region Windows Form Designer generated fields
        private System.ComponentModel.IContainer components;
        private ALVORIA.CrmDataProvider.UserControls.CustomBorderPanel customBorderPanel2;
        private Panel pnlButtons;
        private Button ButtonClose;
        private Panel pnlMenu;
        private CrmDataProvider.ListMenuControl.ListMenuControl cmMenu;
        private ImageList imageList1;
        private Panel pnlMainArea;
        private Panel pnlLicenseRoot;
        private Panel pnlLicense;
        private Panel pnlLicenseContent;
        private Panel pnlLicenseInfo;
        private Panel pnlLicenseToolBar;
        private Panel pnlLicenseAddon_Inner;
        private TextBox txtBxLicenseKey;
        private Panel pnlLicenseAddon_Button;
        private Button btnLicenseAddon_Open;
        private Panel pnlLicenseAddon_Label;
        private Label lblSelectAddon;
        private Panel pnlLicenseFooter;
        private Panel pnlLicenseFooter_Inner;
        private Label lblConnectedUserInfo;
        private Button btnLicenseHelp;
        private Button btnLicenseApply;
        private Button btnGetLicenseUpdate;
        private System.Windows.Forms.Timer timer1;
        private Panel pnlLoading;
        private ProgressBar progressBar1;
        private Label lblLoading;
        private CrmDataProvider.UserControls.CustomBorderPanel customBorderPanel1;
        private Panel pnlImageInfo;
        private Label lblDescription;
        private Label lblNewProductProgramInfo;
        private Panel pnlLogo;
        private PictureBox pbBxProgramVersion;
        /// <summary>
        /// Set during the menu build to the item matching mySelectedSettings; the startup tick
        /// selects it once the menu is filled.
        /// </summary>
        private CrmDataProvider.ListMenuControl.ListMenuItem myStartMenuItem;
        private Button btnConvertInFullLicense;
        #endregion

        #endregion
    }
}
