/*
 * Keeps one shared manager that opens browser windows (IEForm), listens to their events and docks
 * the visible ones along the edges of their screen. NewWindow builds each form, hooks its
 * new-window, navigate and replace-url interceptions and its layout events, records it in a
 * per-screen list, then lays the screen out. The dialog helpers build on NewWindow, and the search
 * variants point it at the CRM search page. When a form navigates, InterceptNavigate lets outside
 * subscribers answer first, then gathers credentials and attaches an injected layout script for
 * the search page. Closing a form detaches its handlers and drops it from the per-screen lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.Helper.OnlineBrowser
{
	public sealed class BrowserWindowManager
	{
		/// <summary>
		/// Private so that the Instance property is the only way to create the manager; by default
		/// layouts are scaled to fit and no authentication provider is set.
		/// </summary>
		private BrowserWindowManager()
		{
			ScaleToFit = true;
			IAuthenticationProvider = null;
			SaveAndRestoreWindows = true;
		}

		public delegate void NavigateFinished(IEForm parent);
		public event NavigateFinished OnNavigateFinished;

		/// <summary>
		/// A handler may supply credentials for a URL; a non-null result takes precedence over the
		/// user name and password read from IAuthenticationProvider.
		/// </summary>
		public delegate MinimumCredentials RequestCredentials(ALVORIA.CrmDataProvider.IEHelper.IAuthenticatedBrowserProvider standardHandler, Uri inRequestingUrl);
		private RequestCredentials _OnRequestCredentials;
		public event RequestCredentials OnRequestCredentials
		{
			add { _OnRequestCredentials += value; }
			remove { _OnRequestCredentials -= value; }
		}
		/// <summary>
		/// Multicast hooks that IEForm code adds through the internal methods below;
		/// InterceptNavigate and InterceptReplaceUrl call them before doing their own work.
		/// </summary>
		private IEForm.sc _OnInterceptNavigateEvent;
		private IEForm.sc _OnInterceptReplaceUrlEvent;
		internal void AddNavigateInterception(IEForm.sc inValue)
		{
			_OnInterceptNavigateEvent += inValue;
		}
		internal void RemoveNavigateInterception(IEForm.sc inValue)
		{
			_OnInterceptNavigateEvent -= inValue;
		}
		internal void AddReplaceUrlInterception(IEForm.sc inValue)
		{
			_OnInterceptReplaceUrlEvent += inValue;
		}
		internal void RemoveReplaceUrlInterception(IEForm.sc inValue)
		{
			_OnInterceptReplaceUrlEvent -= inValue;
		}

		/// <summary>
		/// Injected script that resizes the browser to the full screen minus 180 pixels of height,
		/// centres it, removes everything from the body except one iframe, and stretches the search
		/// iframe to that size.
		/// </summary>
		private string _searchScript = @"

var screen_width = window.screen.width;
var screen_height = window.screen.height;

var woffset = 0;
var hoffset = 180;


window.resizeTo(screen_width - woffset, screen_height - hoffset);
window.moveTo((screen_width - (screen_width - woffset)) / 2, (screen_height - (screen_height - hoffset)) / 2);


var iframeme =  window.document.getElementById('IFRAME_SearchShellMe');
var body = window.document.getElementsByTagName('body')[0]; 
while (body.hasChildNodes())
{
    body.removeChild(body.lastChild);
}
body.appendChild(iframeme);
body.className = 'fullscreen';

var iframeme =  window.document.getElementById('IFRAME_SearchShell');
iframeme.style.position = 'absolute';
iframeme.style.top = 0;
iframeme.style.left = 0;
iframeme.style.width = (screen_width-woffset) + 'px';
iframeme.style.height = (screen_height-hoffset) + 'px';




window.document.title = 'ALVORIA Search Window';

";
		/// <summary>
		/// Re-entrancy flag for ArrangeWindows: resizing and moving forms raises SizeChanged, which
		/// would otherwise start a nested layout pass.
		/// </summary>
		private bool _isArranging;
		private bool _scaleToFit;
		private bool _saveAndRestoreWindows;
		private ALVORIA.CrmDataProvider.IEHelper.IAuthenticatedBrowserProvider _authenticationProvider;

		Dictionary<string, IEForm> _formsByName = new Dictionary<string, IEForm>();
		/// <summary>
		/// Forms grouped by the screen they work on; ArrangeWindows reads only this map, so a form
		/// missing from it is never laid out.
		/// </summary>
		Dictionary<Screen, List<IEForm>> _screenForms = new Dictionary<Screen, List<IEForm>>();

		/// <summary>
		/// Double-checked locking: the volatile read skips the lock once the instance exists, and
		/// the second check inside the lock stops two threads from each creating one.
		/// </summary>
		private static volatile BrowserWindowManager _instance;
		private static object _instanceLock = new object();
		public static BrowserWindowManager Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (_instanceLock)
					{
						if (_instance == null)
							_instance = new BrowserWindowManager();
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// When true, ArrangeWindows shrinks docked forms whose combined width or height is larger
		/// than the screen's working area.
		/// </summary>
		public bool ScaleToFit
		{
			get
			{
				return _scaleToFit;
			}
			set
			{
				_scaleToFit = value;
			}
		}

		public bool SaveAndRestoreWindows
		{
			get
			{
				return _saveAndRestoreWindows;
			}
			set
			{
				_saveAndRestoreWindows = value;
			}
		}

		public ALVORIA.CrmDataProvider.IEHelper.IAuthenticatedBrowserProvider IAuthenticationProvider
		{
			get
			{
				return _authenticationProvider;
			}
			set
			{
				_authenticationProvider = value;
			}
		}

		public IEForm NewWindow(string inTitle = null, string inUrl = null, int inScreen = -1, System.Windows.Forms.DockStyle inDock = DockStyle.None)
		{
			IEForm ieForm = new IEForm(this, inTitle, inUrl);

			// Each handler is registered here and removed again in BrowserForm_FormClosing; the
			// two places must stay in step.
			ieForm.OnInterceptNewWindow(new IEForm.sb(InterceptNewWindow));
			ieForm.FormClosing += new FormClosingEventHandler(BrowserForm_FormClosing);
			ieForm.OnInterceptNavigateEvent(new IEForm.sc(InterceptNavigate));
			ieForm.OnInterceptReplaceUrlEvent(new IEForm.sc(InterceptReplaceUrl));

			// A 50 by 50 starting size; docked forms are resized by ArrangeWindows, which runs
			// below and again on the Shown, VisibleChanged and SizeChanged events.
			ieForm.Size = new Size(50, 50);
			ieForm.Dock = inDock;
			ieForm.Screen = inScreen;
			ieForm.VisibleChanged += new EventHandler(ArrangeWindows);
			ieForm.Shown += new EventHandler(ArrangeWindows);
			ieForm.SizeChanged += new EventHandler(ArrangeWindows);

			// The form is filed under the screen returned by WorkingScreen() after its Screen
			// index has been set.
			if (!_screenForms.ContainsKey(ieForm.WorkingScreen()))
			{
				_screenForms.Add(ieForm.WorkingScreen(), new List<IEForm>());
			}
			_screenForms[ieForm.WorkingScreen()].Add(ieForm);
			ArrangeWindows(ieForm, new EventArgs());
			return ieForm;
		}

		public object NewDialog(string inTitle = null, string inUrl = null, int inScreen = -1, DockStyle inDock = DockStyle.None)
		{
			// Blocks until the form closes and always returns null.
			NewWindow(inTitle, inUrl, inScreen, inDock).ShowDialog();
			return null;
		}

		public System.Collections.Generic.List<SearchDialogResultEntry> NewSearchDialog(string inTitle, SearchDialogOptions inOptions, InitParameters inIP, IntPtr inParentHandle, DockStyle inDock = DockStyle.None)
		{
			// Stays -1 when there is no parent handle or its screen is not found in
			// Screen.AllScreens; the same screen choice is then passed on as -1 to NewWindow.
			int targetScreenId = -1;

			if (inParentHandle != IntPtr.Zero)
			{
				Screen callingScreen = Screen.FromHandle(inParentHandle);

				// Turns the parent window's screen into its index in Screen.AllScreens, the
				// numbering used by the inScreen parameter.
				int screenCounter = -1;

				foreach (var screen in Screen.AllScreens)
				{
					screenCounter++;
					if (screen.Equals(callingScreen))
					{
						targetScreenId = screenCounter;
						break;
					}
				}
			}

			return NewSearchDialog(inTitle, inOptions, inIP, targetScreenId, inDock);
		}


		public System.Collections.Generic.List<SearchDialogResultEntry> NewSearchDialog(string inTitle, SearchDialogOptions inOptions, InitParameters inIP, int inScreen = -1, DockStyle inDock = DockStyle.None)
		{
			string basePath = "/scripts/agent.aspx?search";

			string url = inIP.AccessibleCrmServerNameWithOrganisation.TrimEnd(new char[] { '/' }) + basePath;

			url += inOptions.Query;
			return NewWindow(inTitle, url, inScreen, inDock).ShowDialog();
		}

		private void BrowserForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			IEForm browserForm = (IEForm)sender;
			// New delegate instances match the ones added in NewWindow because delegate equality
			// compares target and method, so these removals detach the same handlers.
			try { browserForm.RemoveNewWindowInterception(new IEForm.sb(InterceptNewWindow)); } catch { }//Tidy 
			try { browserForm.FormClosing -= new FormClosingEventHandler(BrowserForm_FormClosing); } catch { }//Tidy 
			try { browserForm.RemoveNavigateInterception(new IEForm.sc(InterceptNavigate)); } catch { }//Tidy 
			try { browserForm.RemoveReplaceUrlInterception(new IEForm.sc(InterceptReplaceUrl)); } catch { }//Tidy 
			try { browserForm.VisibleChanged -= new EventHandler(ArrangeWindows); } catch { }//Tidy 
			try { browserForm.Shown -= new EventHandler(ArrangeWindows); } catch { }//Tidy 
			try { browserForm.SizeChanged -= new EventHandler(ArrangeWindows); } catch { }//Tidy 
			if (_formsByName.ContainsKey(browserForm.Name))
			{
				_formsByName.Remove(browserForm.Name);
			}
			List<IEForm> forms;
			// The form is removed from every screen list, not only the one it was added to.
			foreach (List<IEForm> inForms in _screenForms.Values)
			{
				forms = inForms;
				if (forms.Contains(browserForm))
				{
					forms.Remove(browserForm);
				}
			}
		}


		private ALVORIAScriptHandler InterceptNavigate(Uri inUrl)
		{
			ALVORIAScriptHandler handler;
			try
			{
				ALVORIAScriptHandler handlerReturn = null;
				// With several subscribers, the multicast call returns the result of the last one
				// invoked; any non-null result replaces the default handler completely.
				if (_OnInterceptNavigateEvent != null)
				{
					handlerReturn = _OnInterceptNavigateEvent(inUrl);
					if (handlerReturn != null)
						return handlerReturn;
				}
				handler = new ALVORIAScriptHandler();
				MinimumCredentials credentials = null;
				if (_OnRequestCredentials != null)
				{
					credentials = _OnRequestCredentials(IAuthenticationProvider, inUrl);
				}
				// Falls back to the provider's stored user name and password only when no
				// RequestCredentials handler returned credentials.
				if ((credentials == null) && (IAuthenticationProvider != null))
				{
					credentials = new MinimumCredentials { UserName = IAuthenticationProvider.GetUserName(), Password = IAuthenticationProvider.GetPassword() };
				}
				// Only the agent page on the CRM host gets the layout script and the two named
				// invocations; any other URL gets an empty handler.
				if (inUrl.Host.ToLower().Contains("crmserver.example") && inUrl.PathAndQuery.ToLower().Contains("/scripts/agent.aspx"))
				{
					string scriptContent = _searchScript;
					if (credentials != null)
					{
						// Substitutes credentials into the script wherever the login and password
						// placeholders occur.
						scriptContent = scriptContent.Replace("xxloginxx", credentials.UserName);
						scriptContent = scriptContent.Replace("xxpasswordxx", credentials.Password);
					}
					handler.ScriptContent = scriptContent;
					handler.InvocationList.Add("onScriptSecureContentLoad", null);
					handler.InvocationList.Add("onScriptSecureContentDone", null);
				}
				return handler;
			}
			catch
			{
				// Any exception from a subscriber or the provider is swallowed and the caller gets
				// null.
				handler = null;
			}
			return handler;
		}

		private ALVORIAScriptHandler InterceptReplaceUrl(Uri inUrl)
		{
			ALVORIAScriptHandler invocationHandler = null;
			if (_OnInterceptReplaceUrlEvent != null)
			{
				invocationHandler = _OnInterceptReplaceUrlEvent(inUrl);
				if (invocationHandler != null)
					return invocationHandler;
			}
			return null;
		}

		/// <summary>
		/// Returns true only for a URL on the CRM host whose path contains the agent page; the
		/// comparison ignores case.
		/// </summary>
		private bool InterceptNewWindow(System.Uri inUri)
		{
			if (inUri.Host.ToLower().Contains("crmserver.example"))
				if (inUri.PathAndQuery.ToLower().Contains("/scripts/agent.aspx"))
					return true;
			return false;
		}

		private void ArrangeWindows(object sender, EventArgs e)
		{
			if (_isArranging)
				return;
			else
				_isArranging = true;
			// First pass: for each screen, sorts visible forms in Normal state by dock style and
			// adds up the widths of left and right forms and the heights of top and bottom forms.
			Dictionary<Screen, Dictionary<DockStyle, List<IEForm>>> screenForms = new Dictionary<Screen, Dictionary<DockStyle, List<IEForm>>>();
			Dictionary<Screen, Size> screenSizes = new Dictionary<Screen, Size>();
			foreach (KeyValuePair<Screen, List<IEForm>> screenForm in _screenForms)
			{
				foreach (IEForm form in screenForm.Value)
				{
					if (!form.Visible)
						continue;
					if (form.WindowState == FormWindowState.Normal)
					{
						if (!screenForms.ContainsKey(screenForm.Key))
						{
							Dictionary<DockStyle, List<IEForm>> sizes = new Dictionary<DockStyle, List<IEForm>>();
							sizes.Add(DockStyle.Top, new List<IEForm>());
							sizes.Add(DockStyle.Bottom, new List<IEForm>());
							sizes.Add(DockStyle.Left, new List<IEForm>());
							sizes.Add(DockStyle.Right, new List<IEForm>());
							sizes.Add(DockStyle.Fill, new List<IEForm>());
							sizes.Add(DockStyle.None, new List<IEForm>());
							screenForms.Add(screenForm.Key, sizes);
						}

						screenForms[screenForm.Key][form.Dock].Add(form);

						if (!screenSizes.ContainsKey(screenForm.Key))
							screenSizes.Add(screenForm.Key, new Size(0, 0));

						switch (form.Dock)
						{
							case DockStyle.Left:
							case DockStyle.Right:
								{

									Size s = screenSizes[screenForm.Key];
									s.Width += form.Width;
									screenSizes[screenForm.Key] = s;
									break;
								}
							case DockStyle.Top:
							case DockStyle.Bottom:
								{
									Size s = screenSizes[screenForm.Key];
									s.Height += form.Height;
									screenSizes[screenForm.Key] = s;
									break;
								}
						}
					}
				}
			}
			foreach (Screen w in screenForms.Keys)
			{
				int leftEoffset = 0;
				int topEoffset = 0;
				int bottomEoffeset = 0;
				int rightEoffset = 0;
				// Scale factors stay 1 unless the total is larger than the working area; for
				// example left and right forms totalling 2400 pixels on a 1920 pixel wide area
				// give ww 0.8, so a 1200 pixel form becomes 960.
				double ww = 1;
				double wh = 1;
				if (ScaleToFit)
				{
					if (screenSizes[w].Width > w.WorkingArea.Width)
					{
						ww = (double)w.WorkingArea.Width / (double)screenSizes[w].Width;
					}
					if (screenSizes[w].Height > w.WorkingArea.Height)
					{
						wh = (double)w.WorkingArea.Height / (double)screenSizes[w].Height;
					}
				}
				// Left, Right and Fill placement read topEoffset and bottomEoffeset, so they rely
				// on the Top and Bottom lists being enumerated before them.
				foreach (KeyValuePair<DockStyle, List<IEForm>> lIEf in screenForms[w])
				{
					switch (lIEf.Key)
					{
						case DockStyle.Top:
							foreach (IEForm lIEfForm in lIEf.Value)
							{
								lIEfForm.Height = (int)(lIEfForm.Height * wh);
								lIEfForm.Top = w.WorkingArea.Top + topEoffset;
								lIEfForm.Left = w.WorkingArea.Left;
								lIEfForm.Width = w.WorkingArea.Width;
								topEoffset += lIEfForm.Height;
							}
							break;
						case DockStyle.Bottom:
							foreach (IEForm lIEfForm in lIEf.Value)
							{
								lIEfForm.Height = (int)(lIEfForm.Height * wh);
								lIEfForm.Top = w.WorkingArea.Bottom - lIEfForm.Height - bottomEoffeset;
								lIEfForm.Left = w.WorkingArea.Left;
								lIEfForm.Width = w.WorkingArea.Width;
								bottomEoffeset += lIEfForm.Height;
							}
							break;
						case DockStyle.Left:
							foreach (IEForm lIEfForm in lIEf.Value)
							{
								// rightEoffset sums the widths of forms docked on the left, and
								// each one is placed just right of the previous one.
								lIEfForm.Top = w.WorkingArea.Top + topEoffset;
								lIEfForm.Left = w.WorkingArea.Left + rightEoffset;
								lIEfForm.Height = w.WorkingArea.Height - topEoffset - bottomEoffeset;
								lIEfForm.Width = (int)(lIEfForm.Width * ww);
								rightEoffset += lIEfForm.Width;
							}
							break;
						case DockStyle.Right:
							foreach (IEForm lIEfForm in lIEf.Value)
							{
								lIEfForm.Width = (int)(lIEfForm.Width * ww);
								lIEfForm.Top = w.WorkingArea.Top + topEoffset;
								// leftEoffset sums the widths of forms docked on the right, and
								// they stack inward from the right edge.
								lIEfForm.Left = w.WorkingArea.Right - lIEfForm.Width - leftEoffset;
								lIEfForm.Height = w.WorkingArea.Height - topEoffset - bottomEoffeset;
								leftEoffset += lIEfForm.Width;
							}
							break;
						// Fill forms share the space left in the middle and split its height
						// evenly, stacked from the top; 900 pixels with three forms gives 300
						// each, at offsets 0, 300 and 600.
						case DockStyle.Fill:
							int fillBottom = 0;
							foreach (IEForm lIEfForm in lIEf.Value)
							{
								int fillHeight = w.WorkingArea.Height - topEoffset - bottomEoffeset;
								int fillWidth = w.WorkingArea.Width - rightEoffset - leftEoffset;
								lIEfForm.Top = w.WorkingArea.Top + topEoffset + fillBottom;
								lIEfForm.Left = w.WorkingArea.Left + rightEoffset;
								lIEfForm.Width = fillWidth;
								lIEfForm.Height = fillHeight / lIEf.Value.Count;
								fillBottom += lIEfForm.Height;
							}
							break;
					}
				}
			}
			_isArranging = false;
		}


	}
}
