/*
 * Handles upload completion and several SharePoint file and folder operations over a shared
 * clientContext and clientWeb. The completion handler records upload success and error text and
 * then signals workerStartEvent and workerCompleteEvent for waiting threads. The folder,
 * existence, delete and access methods each pass their path through ApplyRedirects and turn a full
 * URL into a server-relative one before calling the client object model. Delete and access checks
 * build the connection from the saved _persitantInitParameters when clientContext is still null.
 * Each public method brackets its work with StartMemberDebugging and StopMemberDebugging when
 * debugging is active.
 */
using Microsoft.SharePoint.Client;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;


namespace NORVIRA
{
    public partial class SharePointConnection
    {
        /// <summary>
        /// Runs when an upload completes. It sets the success flag and LastUploadError, then
        /// signals the wait handles. Signalling comes last, so a thread waiting on workerStartEvent or workerCompleteEvent reads
        /// the final LastUploadError and not a stale one.
        /// </summary>
        private void OnUploadDataCompleted(object sender, UploadDataCompletedEventArgs e) {
			this.workerActive = false;
			this.SetLastException(null);

			try {
				// Any exception while reading e.Error is swallowed, leaving workerActive false, so
				// the call is handled as a failed upload.
				this.workerActive = (e.Error == null);
			} catch {
			}

			// The last exception is cleared first and then set from e, so a successful upload
			// leaves it null.
			this.SetLastException(e?.Error);

			if (!this.workerActive) {
				// Error texts are appended to lastUploadError, which is not reset here. Text from earlier
				// uploads stays in front of the new text.
				if (e.Error != null)
					this.lastUploadError = this.lastUploadError + "ERROR: " + e.Error.Message;

				if (e.Error.InnerException != null)
					this.lastUploadError = this.lastUploadError + "\nINNER ERROR: " + e.Error.InnerException.Message;

				try {
					if (e.Error is WebException) {
						WebException webEx = (WebException)e.Error;

						// The server's response body and HTTP status are added to the error text;
						// any failure while reading them is swallowed by the surrounding catch.
						using (WebResponse response = webEx.Response) {
							HttpWebResponse httpResponse = (HttpWebResponse)response;
							using (System.IO.Stream data = response.GetResponseStream())
							using (var reader = new System.IO.StreamReader(data)) {
								string text = reader.ReadToEnd();

								this.lastUploadError = this.lastUploadError + "Error: (" + httpResponse.StatusCode + "/" + text;
							}
						}
					}
				} catch {
				}

				this.LastUploadError = this.lastUploadError;
			} else {
				// A successful upload publishes an empty error, while lastUploadError itself keeps
				// its accumulated text.
				this.LastUploadError = string.Empty;
			}

			if (workerStartEvent != null)
				workerStartEvent.Set();

			if (workerCompleteEvent != null)
				workerCompleteEvent.Set();
        }

		[MethodName("CreateSharepointFolder")]
		public bool CreateSharepointSubFolder(string serverRelativeURl, string subFolderName, out string outActualSubFolderName, int maxRetries = 15) {
			ClientContext context;
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive) {
				if (this.contextInstanceId == Guid.Empty)
					debugger = Debugger.UserDebugger.StartMemberDebugging("CreateSharepointSubFolder");
				else
					debugger = Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging("CreateSharepointSubFolder");
			}

			// Set before any work, so a failed call still returns the caller's original name.
			outActualSubFolderName = subFolderName;

			int i;
			int retries;
			int k;

			try {
				serverRelativeURl = ApplyRedirects(serverRelativeURl);

				i = 0;
				retries = 15;

				// Passing -1 keeps the default of 15 attempts; any other value replaces it.
				if (maxRetries != -1) {
					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Error("maxRetries: " + maxRetries);

					retries = maxRetries;
				}

				// The body runs at least once, because the retry count is checked only at the end
				// of each pass.
				do {
					try {
						if (Debugger.DebuggingIsActive && debugger != null)
							debugger.Information("Loop at: " + i);

						context = clientContext;

						if (Debugger.DebuggingIsActive && debugger != null)
							debugger.Information("Loaded clientContext");

						if (Debugger.DebuggingIsActive && debugger != null)
							debugger.Information("serverRelativeURl: " + serverRelativeURl);

						string m_res = string.Empty;

						string[] _uri = new Uri(context.Url).Segments;

						for (int l = 0; l < _uri.Length; l++) {
							m_res += _uri[l];
						}

						if (Debugger.DebuggingIsActive && debugger != null)
							debugger.Information("m_res " + m_res);

						if (!((string.IsNullOrWhiteSpace(m_res.Trim(new char[] { '/' }))))) {
							if (Debugger.DebuggingIsActive && debugger != null)
								debugger.Information("serverRelativeURl > m_res " + serverRelativeURl.Trim(new char[] { '/' }) + " vs. " + m_res.Trim(new char[] { '/' }) + "/s");

							// When the site path is not empty and the trimmed target fails the
							// Like test against the site path plus "/s", the site path is put in
							// front of the target with a leading slash.
							if (!((serverRelativeURl.Trim(new char[] { '/' })).Like(m_res.Trim(new char[] { '/' }) + "/s"))) {
								serverRelativeURl = "/" + m_res.ConcatPath('/', serverRelativeURl);

								if (Debugger.DebuggingIsActive && debugger != null)
									debugger.Information("serverRelativeURl : " + serverRelativeURl);
							}
						}

						if (Debugger.DebuggingIsActive && debugger != null)
							debugger.Information("serverRelativeURl: " + serverRelativeURl);

						Microsoft.SharePoint.Client.Folder folder = context.Web.GetFolderByServerRelativeUrl(serverRelativeURl);
						context.Load(folder);

						// Loading the parent folder first makes the attempt fail and retry when
						// the parent cannot be loaded.
						context.ExecuteQuery();

						if (Debugger.DebuggingIsActive && debugger != null)
							debugger.Information("subFolderName: " + subFolderName);

						// Probes for a folder with the wanted name; a probe that loads without
						// error means the name is taken, and the first probe that throws ends the
						// search with the current name.
						try {
							k = 1;
							Microsoft.SharePoint.Client.Folder oldFolder = context.Web.GetFolderByServerRelativeUrl(serverRelativeURl + "/" + subFolderName);

							context.Load(oldFolder);
							context.ExecuteQuery();

							// Example: if "Docs" exists the name becomes "Docs_1_"; if that exists
							// too, k becomes 2, three characters ("_1_") are cut and the name
							// becomes "Docs_2_".
							subFolderName = subFolderName + "_" + k + "_";

							if (Debugger.DebuggingIsActive && debugger != null)
								debugger.Information("subFolderName: " + subFolderName);

							do {
								oldFolder = context.Web.GetFolderByServerRelativeUrl(serverRelativeURl + "/" + subFolderName);

								context.Load(oldFolder);
								context.ExecuteQuery();

								k++;

								// The cut length is 2 plus the digit count of the previous k, so
								// it removes exactly the previous "_k_" suffix, including
								// multi-digit ones such as "_10_".
								subFolderName =
										subFolderName.Substring(0, subFolderName.Length - 2 - (k - 1).ToString().Length);

								subFolderName = subFolderName + "_" + k + "_";

								if (Debugger.DebuggingIsActive && debugger != null)
									debugger.Information("subFolderName: " + subFolderName);
							} while (k < 500);
						} catch (Exception) {
						}

						if (Debugger.DebuggingIsActive && debugger != null)
							debugger.Information("subFolderName: " + subFolderName);

						folder.Folders.Add(subFolderName);
						folder.Update();

						context.ExecuteQuery();

						break;

					} catch (Exception ex) {
						if (Debugger.DebuggingIsActive && debugger != null)
							debugger.Information("** Exception in catch ** " + ex.Message);

						// A random pause of one to three seconds comes before the next attempt.
						System.Threading.Thread.Sleep(new Random().Next(1000, 3000));

						// On the last attempt a name with an underscore is shortened by its final
						// underscore, for example "Docs_2_" to "Docs_2", and the whole method is
						// called again with the same retry limit.
						if (i + 1 == retries) {
							if (subFolderName.Contains("_")) {
								int _o = subFolderName.LastIndexOf('_');
								subFolderName = subFolderName.Remove(_o, 1);

								if (!this.CreateSharepointSubFolder(
										   serverRelativeURl, subFolderName, out outActualSubFolderName, maxRetries))
									return false;

								// The name the recursive call actually created becomes the result
								// reported through outActualSubFolderName.
								subFolderName = outActualSubFolderName;
							} else
								throw new Exception("Error occurred at creating subFolder: " + subFolderName + ". Error: " + ex.Message, ex);

							break;
						}
					}

					i++;
				} while (i < retries);

				outActualSubFolderName = subFolderName;

				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.Information("CreateSharepointSubFolder done.");

				return true;
			} catch (Exception ex) {
				if (Debugger.DebuggingIsActive && debugger != null) {
					debugger.Error(ex);
					for (Exception _ex = ex.InnerException; _ex != null; _ex = _ex.InnerException) { debugger.InnerError(_ex); }
					debugger.LastException = ex;
				}

				// With ThrowOnException set the error goes to SPException.ThrowSpecialized; the
				// method returns false if that call returns.
				if (Debugger.ThrowOnException) {
					SPException.ThrowSpecialized<SPCreateFolderException>(ex);
				} else {
					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Information("CreateSharepointSubFolder done with error(s).");
				}

				return false;
			} finally {
				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.StopMemberDebugging();
			}
		}

		[MethodName("FileExistsSharePoint")]
        public bool FileExistsSharePoint(string inFullFileName) {
			inFullFileName = ApplyRedirects(inFullFileName);
 
			// The overload runs ApplyRedirects again on the path redirected here and discards the
			// loaded file.
			return FileExistsSharePoint(inFullFileName, out Microsoft.SharePoint.Client.File spFile);
        }


		[MethodName("FileExistsSharePoint")]
		public bool FileExistsSharePoint(string inFullFileName, out Microsoft.SharePoint.Client.File spFile)
        {
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive) {
				if (this.contextInstanceId == Guid.Empty)
					debugger = Debugger.UserDebugger.StartMemberDebugging("FileExistsSharePoint");
				else
					debugger = Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging("FileExistsSharePoint");
			}

			string retVal = string.Empty;
			spFile = null;
			inFullFileName = ApplyRedirects(inFullFileName);

			bool returnValue = false;

			try {
				try {

					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Information(string.Concat("inFullFileName: ", inFullFileName));

					string serverRelativeUrl = inFullFileName;

					string serverUrl = new Uri(this.SharepointServerURL).GetLeftPart(UriPartial.Authority).ToLowerInvariant();

					if (serverRelativeUrl.ToLowerInvariant().StartsWith(serverUrl.ToLowerInvariant()))
						serverRelativeUrl = serverRelativeUrl.Substring(serverUrl.Length);

					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Information(string.Concat("serverRelativeUrl: ", serverRelativeUrl));

					// Every error in loading the file is swallowed, so a missing file or a failed
					// query both give false, and spFile stays null unless the query succeeded.
					var file = this.clientWeb.GetFileByServerRelativeUrl(serverRelativeUrl);

					clientContext.Load( file );
					this.clientContext.ExecuteQuery();

					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Information(string.Concat("File path, looking for: ", file.ServerRelativeUrl));

					returnValue = file.Exists;
                    spFile = file;
				} catch {
				}

				if (Debugger.DebuggingIsActive && debugger != null)
					retVal = string.Concat("\t--- Return Value: ", returnValue.ToString());

				return returnValue;
			} catch (Exception ex) {
				if (Debugger.DebuggingIsActive && debugger != null) {
					debugger.Error(ex);
					for (Exception _ex = ex.InnerException; _ex != null; _ex = _ex.InnerException) { debugger.InnerError(_ex); }
					debugger.LastException = ex;
				}

				if (Debugger.ThrowOnException) {
					throw;
				} else {
					if (Debugger.DebuggingIsActive && debugger != null)
						retVal = string.Concat("\t--- Return Value (with error): ", false.ToString());
				}

				return false;
			} finally {
				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.StopMemberDebugging(retVal);
			}
		}


		[MethodName("DeleteFileFromSharePoint")]
        public bool DeleteFileFromSharePoint(string inFullFileName) {
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive) {
				if (this.contextInstanceId == Guid.Empty)
					debugger = Debugger.UserDebugger.StartMemberDebugging("DeleteFileFromSharePoint");
				else
					debugger = Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging("DeleteFileFromSharePoint");
			}

			string retVal = string.Empty;

			bool returnValue = false;

			inFullFileName = ApplyRedirects(inFullFileName);

			try {

				// Without a context, the connection is built from the stored credentials and saved
				// init parameters, with the file's own URI as the site address.
				if( this.clientContext == null ) {
					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Information("Initializing clientContext.");

					this.InitializeConnection(
								this.SharePointUser,
								this.SharePointPassword,
								this.SharePointDomain,
								new Uri(inFullFileName),
								this._persitantInitParameters.inGuid,
								this._persitantInitParameters.inServerNameWithSites,
								this._persitantInitParameters.inRelativeUrl,
								null,
								this._persitantInitParameters.inHomeRealmAdfs,
								this._persitantInitParameters.inAuthAdfs,
								this._persitantInitParameters.inRelyingPartyTrustIdentifiersCrm,
								this._persitantInitParameters.inRelyingPartyTrustIdentifiersSP,
								this._persitantInitParameters.inAlternativeSPConfiguration,
								this._persitantInitParameters.inURLExceptionList,
								true,
								null,
								false,
								true,
								this._persitantInitParameters.inEnableFormsAuthentication,
								this._persitantInitParameters.inAdalEnabled,
								this._persitantInitParameters.inAdalConnection
						);
				}

				// Port stripping runs before the server prefix is compared and cut off.
				inFullFileName = StripDefaultPortsFromUrl(inFullFileName);

				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.Information(string.Concat("inFullFileName: ", inFullFileName));

				string serverRelativeUrl = inFullFileName;

				string serverUrl = new Uri(this.SharepointServerURL).GetLeftPart(UriPartial.Authority).ToLowerInvariant();

				if (serverRelativeUrl.ToLowerInvariant().StartsWith(serverUrl.ToLowerInvariant()))
					serverRelativeUrl = serverRelativeUrl.Substring(serverUrl.Length);

				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.Information(string.Concat("serverRelativeUrl: ", serverRelativeUrl));

				// clientWeb is loaded once and reused by later calls on this instance.
				if( this.clientWeb == null ) {
					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Information("Loading clientWeb from clientContext.");

					this.clientWeb = this.clientContext.Web;


					this.clientContext.Load(this.clientWeb);
					this.clientContext.ExecuteQuery();
				}

				var file = this.clientWeb.GetFileByServerRelativeUrl(serverRelativeUrl);
				this.clientContext.Load(file);
				try {
					this.clientContext.ExecuteQuery();
				} catch (ServerException sEx) when (sEx.ServerErrorTypeName == "System.IO.FileNotFoundException") {
					return false;
				}

				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.Information(string.Concat("File path, looking for: ", file.ServerRelativeUrl));

				// DeleteObject is only queued; the second ExecuteQuery sends it, and only then is
				// success reported.
				if (file.Exists)
				{
					file.DeleteObject();
					this.clientContext.ExecuteQuery();

					returnValue = true;
				}
			} catch (Exception ex) {
				if (Debugger.DebuggingIsActive && debugger != null) {
					debugger.Error(string.Concat("Error in deleting file from SharePoint site. File url: ", inFullFileName), ex);

					for (System.Exception _ex = ex.InnerException; _ex != null; _ex = _ex.InnerException) { debugger.InnerError(_ex); }
					debugger.LastException = ex;
				}

				// Unlike the other methods, delete errors go to ThrowSpecialized whether or not
				// ThrowOnException is set; if that call returns, the method returns false.
				SPException.ThrowSpecialized<SPDeleteFileException>(string.Concat("Error in deleting file from SharePoint site. File url: ", inFullFileName), ex);
			} finally {
				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.StopMemberDebugging(retVal);
			}

			return returnValue;
		}

		/// <summary>
		/// Grants a user access to the item at the given URL through Security.AssignUserToListItem,
		/// building the connection first if none exists.
		/// </summary>
		public bool AssignRWUserAccess(string inFullFileName, string inAssignToUser, string inUpnPrefix = null)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive) {
				if (this.contextInstanceId == Guid.Empty)
					debugger = Debugger.UserDebugger.StartMemberDebugging("AssignRWUserAccess");
				else
					debugger = Debugger.PluginDebugger(this.contextInstanceId).StartMemberDebugging("AssignRWUserAccess");
			}

			string retVal = string.Empty; 

			bool returnValue = false;

			try {

				inFullFileName = ApplyRedirects(inFullFileName);

				if (this.clientContext == null)
				{
					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Information("Initializing clientContext.");

					this.InitializeConnection(
						this.SharePointUser,
						this.SharePointPassword,
						this.SharePointDomain,
						new Uri(inFullFileName),
						this._persitantInitParameters.inGuid,
						this._persitantInitParameters.inServerNameWithSites,
						this._persitantInitParameters.inRelativeUrl,
						null,
						this._persitantInitParameters.inHomeRealmAdfs,
						this._persitantInitParameters.inAuthAdfs,
						this._persitantInitParameters.inRelyingPartyTrustIdentifiersCrm,
						this._persitantInitParameters.inRelyingPartyTrustIdentifiersSP,
						this._persitantInitParameters.inAlternativeSPConfiguration,
						this._persitantInitParameters.inURLExceptionList, 
						true,
						null,
						false,
						true,
						this._persitantInitParameters.inEnableFormsAuthentication,
						this._persitantInitParameters.inAdalEnabled,
						this._persitantInitParameters.inAdalConnection
					);
				}

				// The prefix is joined directly in front of the user name with no separator; a
				// null prefix adds nothing, so "pre" and "user" give "preuser".
				Security.AssignUserToListItem(inFullFileName, inUpnPrefix + inAssignToUser, this.clientContext, this.contextInstanceId);

				// True means only that AssignUserToListItem returned without throwing.
				returnValue = true;
			} catch (Exception ex)
			{
				if (Debugger.DebuggingIsActive && debugger != null) {
					debugger.Error(ex);
					for (Exception _ex = ex.InnerException; _ex != null; _ex = _ex.InnerException) { debugger.InnerError(_ex);  }
					debugger.LastException = ex;
				}

				// With ThrowOnException set the original exception is rethrown; otherwise false is
				// returned after the finally block logs retVal.
				if (Debugger.ThrowOnException) {
					throw;
				} else {
					if (Debugger.DebuggingIsActive && debugger != null)
						retVal = string.Concat("\t--- Return Value: ", false.ToString());
				}

				return false;
			} finally {
				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.StopMemberDebugging(retVal);
			}

			return returnValue;
		}


	}
}
