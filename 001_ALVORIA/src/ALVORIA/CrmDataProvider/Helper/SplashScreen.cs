#region Using Directives


using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.PerfectCoding;

#endregion

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// SplashScreen based on .Net Form
    /// </summary>
    public class SplashScreen : Form
    {
        #region Private Fields

        private IContainer components = null;
        private System.Windows.Forms.Timer timer = null;
        string FieldName = null;
        protected System.Windows.Forms.Panel pnlContainer;


        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public SplashScreen()
        {
            // This turns off cross-thread checks for every control in the process. Otherwise the
            // DisplayMemberText setter and Close would throw when called from a thread other than
            // the splash thread.
            Control.CheckForIllegalCrossThreadCalls = false;
            ActiveSplashScreen = this;
            InitializeComponent();
            // The form starts fully transparent.
            Opacity = 0;
            timer.Interval = 50;
        }

        #endregion Public Constructors

        #region Public Properties

        public static SplashScreen ActiveSplashScreen
        {
            get { return ss; }
            set { ss = value; }
        }

        /// <summary>
        /// Gets or sets the splash screen type created by ShowForm. The type must inherit from SplashScreen.
        /// </summary>
        public static Type SplashScreenType
        {
            get { return _splashScreen; }
            set { _splashScreen = value; }
        }

        /// <summary>
        /// If it is true, it closes the form instead of aborting it
        /// </summary>
        public static bool CloseFormInsteadOfAbort
        {
            get { return _CloseFormInsteadOfAbort; }
            set { _CloseFormInsteadOfAbort = value; }
        }

        /// <summary>
        /// Name of the control in the container panel whose text is displayed on the splash screen.
        /// </summary>
        public string DisplayMemberName
        {
            get { return FieldName; }
            set { FieldName = value; }
        }
        /// <summary>
        /// Property for getting or setting the string value displayed. Accesses the control defined by
        /// the value in the DisplayMemberName property.
        /// </summary>
        public string DisplayMemberText
        {
            get
            {
                Control c = null;
                // If no control in the panel has this name, c stays null. The getter then returns
                // null and the setter does nothing.
                try { c = this.pnlContainer.Controls[this.FieldName]; }
                catch { }
                if(c!=null)
                {  return c.Text; }
                else
                {  return null; }       
            }
            set
            {
                Control c = null;
                try { c = this.pnlContainer.Controls[this.FieldName]; }
                catch { }
                if(c!=null)
                {
                    c.Text = value; 
                } 
            }
        }
        #endregion Public Properties

        static string ThreadName = string.Empty;


        /// <summary>
        /// Thread object used by ShowSplashScreen to display the splash screen. This thread allows the splash
        /// screen to display while the main thread does the actual work.
        /// </summary>
        static Thread SplashScreenThread = null;

        #region Internal Fields

        internal static Type _splashScreen = null;

        internal static SplashScreen ss = null;

        #endregion Internal Fields

        #region Private Fields

        private static SplashScreen activeForm = null;
        private static bool _CloseFormInsteadOfAbort;

        #endregion Private Fields

        #region Public Methods/Functions

        public static void ShowForm()
        {
            try
            {
                // If the type is null or does not derive from SplashScreen, ss keeps its previous
                // value. In that case Application.Run gets that old form, or the thread ends if
                // there is none, and any exception is swallowed below.
                if (typeof(SplashScreen).IsAssignableFrom(_splashScreen))
                {
                    // The type needs a public parameterless constructor. If it has none,
                    // GetConstructor returns null, Invoke throws, and the thread ends without
                    // showing anything.
                    ss = (SplashScreen)_splashScreen.GetConstructor(Type.EmptyTypes).Invoke(null);
                    {
                        ActiveSplashScreen = ss;
                    }
                }
                // CloseForm closes the form through this field.
                activeForm = ss;
                int sleepTime = 50;
                Thread.Sleep(sleepTime);
                if (ss == null) return;
                Application.Run(ss);
            }
            catch
            { }
        }

        public static bool ThreadActive
        {
            get
            {
                return (SplashScreenThread != null && SplashScreen.ActiveSplashScreen != null);
            }
        }



        public static void CloseForm()
        {
            try
            {
                try
                {
                    // When this is set, Close ends the message loop in Application.Run, so the
                    // thread finishes by itself. Otherwise the thread is aborted.
                    if (CloseFormInsteadOfAbort)
                    {
                        if (activeForm != null)
                        {
                            activeForm.Close();
                            activeForm=null;
                        }                            
                    }
                    else
                    {
                        if(SplashScreenThread!=null)
                        {
                             SplashScreenThread.Abort();
                        }
                    }
                }
                catch { }

                //Just close the form, if it's still there.
                if (activeForm != null) activeForm.Close();
                // Clearing both fields lets the next ShowSplashScreen start a new thread instead
                // of returning early.
                SplashScreenThread = null;
                activeForm = null;               
            }
            catch { }
        }

        /// <summary>
        /// Shows the default splash screen.
        /// </summary>
        public static void ShowSplashScreen()
        {
            ShowSplashScreen(typeof(DefaultSplashScreen));
        }

        public static void ShowSplashScreen(Type splashScreen)
        {
            string threadname = null;
            _splashScreen = splashScreen;

            // Only one splash screen runs at a time. _splashScreen is still replaced above even
            // when this returns early.
            if (activeForm != null)
            {
                return;
            }

            threadname = "SplashScreenThread";
            if (_splashScreen != null)
            {
                threadname = threadname + " of Type " + _splashScreen.Name;
            }

            SplashScreenThread = new Thread(new ThreadStart(SplashScreen.ShowForm));
            SplashScreenThread.Name = threadname;
            // As a background thread it does not keep the process alive once the main thread
            // exits.
            SplashScreenThread.IsBackground = true;
            // Windows Forms needs a single-threaded apartment on the thread that runs the message
            // loop.
            SplashScreenThread.SetApartmentState(ApartmentState.STA);
            SplashScreenThread.Start();

            // Wait until the splash screen has been created.

            if (PerfectCoding.Debugger.DebuggingIsActive)
            { ManagedConnection.Instance.DebugMsg("Waiting for the splash screen to be initialized."); }
           // This loop ends once the thread field and ActiveSplashScreen are both set and the
           // form's window exists, or when the splash thread has ended. DoEvents keeps the
           // caller's message queue pumped while it waits.
           Thread splashThread = SplashScreenThread;
           while ((!ThreadActive || activeForm == null || !activeForm.IsHandleCreated) && splashThread.IsAlive)
            {  
                Application.DoEvents(); 
            }

            if (ActiveSplashScreen != null)
            {
                if (PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Splash screen thread has been succesfully initialized.");
                }
            }
            else
            {
                if (PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Splash screen thread has not been succesfully initialized. Thats a problem!");
                }
            }
        }
        #endregion Public Methods/Functions

        #region Private Methods/Functions

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.pnlContainer = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // Timer
            // 
            this.timer.Tick += new System.EventHandler(this.Timer_Tick);
            // 
            // pnlContainer
            // 
            this.pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlContainer.Name = "pnlContainer";
            this.pnlContainer.Size = new System.Drawing.Size(325, 147);
            this.pnlContainer.TabIndex = 0;
            // 
            // SplashScreen
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(325, 147);
            this.Controls.Add(this.pnlContainer);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SplashScreen";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SplashScreen";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.SplashScreen_Load);
            this.ResumeLayout(false);
        }

        private void Timer_Tick(object sender, System.EventArgs e)
        {

        }

        private void SplashScreen_Load(object sender, System.EventArgs e)
        {
            // This sets the form again as the active one once it loads, after ShowForm may have
            // replaced ss.
            ActiveSplashScreen = this;
        }

        public virtual void UpdateText(string newText)
        {
        }

        /// <summary>
        /// This sets the label text directly; the caller must already be on the label's thread or
        /// rely on the disabled checks.
        /// </summary>
        protected virtual void UpdateTextAsyncMethod(string text, Label inTarget)
        {
            inTarget.Text = text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Exceptions from the base dispose are ignored, so closing from another thread cannot
            // fail here.
            try { base.Dispose(disposing); }
            catch { }
        }

        protected delegate void UpdateTextAsync(string text, Label inTarget);

        #endregion Private Methods/Functions
    }
}
