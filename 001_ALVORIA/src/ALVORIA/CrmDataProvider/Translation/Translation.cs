/*
 * Translates UI text from per-language XML data and keeps one shared Translation per language
 * string. Each instance reads its XML file the first time LanguageDS is used, then looks up rows
 * by key in the first table and writes the transtext column into web controls or Windows Forms
 * controls, or returns it as a string. The static LoadLanguage overloads hand out cached instances
 * from a list guarded by _lock, and Reload, ReloadAllLanguages and Reset drop entries so the next
 * load reads the file again. A second group of static helpers packs CRM entity display names into
 * a "code:label;" string and picks one language back out of it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Reflection;
using System.ComponentModel;
using System.Linq;
using CrmDataProvider.Translation;
using Microsoft.Xrm.Sdk.Metadata;
using ALVORIA.CrmDataProvider.PerfectCoding;
using Label = System.Web.UI.WebControls.Label;
using Button = System.Web.UI.WebControls.Button;
using CheckBox = System.Web.UI.WebControls.CheckBox;

namespace ALVORIA.CrmDataProvider.Translation
{
    	public class Translation
	{
		/// <summary>
		/// Stays null until LanguageDS is first read; after that it holds the loaded dataset for
		/// the life of the instance.
		/// </summary>
		DSLanguage _dsTranslation = null;

		bool _useHTMLEntities = false;

		string _language = string.Empty;
		string _languageFileLocation = string.Empty;

		/// <summary>
		/// Only stores the language and folder; no file is read until LanguageDS is first used.
		/// </summary>
		public Translation(string inLanguage, string inLanguageFileLocation)
		{
			_language = inLanguage;
			_languageFileLocation = inLanguageFileLocation;

			if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Loaded language " + _language + " from: " + _languageFileLocation, false); }
		}

		/// <summary>
		/// Takes the folder from the shared connection, so ManagedConnection.Instance must already
		/// hold LanguageFileLocation.
		/// </summary>
		public Translation(string inLanguage)
		{
			_language = inLanguage;
			_languageFileLocation = ManagedConnection.Instance.LanguageFileLocation;
			if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Loaded language " + _language + " from: " + _languageFileLocation, false); }
		}

		/// <summary>
		/// Both the language and the folder come from the shared connection as they are at
		/// construction time.
		/// </summary>
		public Translation()
		{
			_language = ManagedConnection.Instance.Language;
			_languageFileLocation = ManagedConnection.Instance.LanguageFileLocation;
			if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Loaded language " + _language + " from: " + _languageFileLocation, false); }
		}

		#region Internal translation data store

		/// <summary>
		/// Reads "&lt;folder&gt;\&lt;language&gt;.xml" on first access and keeps the dataset
		/// afterwards. If that read throws, it reads nl.xml from the same folder instead, and an
		/// exception from that second read goes to the caller. Every caller in this class makes
		/// this call inside a try.
		/// </summary>
		public DSLanguage LanguageDS
		{
			get
			{
				if (_dsTranslation == null)
				{
					if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Load language: " + LoadedLanguage); }
					_dsTranslation = new DSLanguage();

					try
					{
						if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Read XML: " + _languageFileLocation + "\\" + _language + ".xml"); }
						// With folder C:\Lang and language en, this reads C:\Lang\en.xml.
						_dsTranslation.ReadXml(_languageFileLocation + "\\" + _language + ".xml");
					}
					catch
					{
						if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("Read XML: " + _languageFileLocation + "\\nl.xml"); }
						_dsTranslation.ReadXml(_languageFileLocation + "\\nl.xml");
					}
				}

				return _dsTranslation;
			}
		}

		public bool UseHTMLEntities
		{
			get { return _useHTMLEntities; }
			set { _useHTMLEntities = value; }
		}

		public string LoadedLanguage
		{
			get { return _language; }
		}

		#endregion
		
		#region Public Translation Methods

		/// <summary>
		/// Handles only the controls directly in this collection and does not descend into their
		/// children. Only controls whose exact type is the web Label are translated. For ID
		/// lblName, a row lblName sets Text and a row TT_lblName sets ToolTip.
		/// </summary>
		public void TranslateControls(ControlCollection controlsCollection)
		{
			try
			{
				if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("TranslateControls for Webforms"); }
				// An empty dataset or an empty first table leaves every control with its existing
				// text.
				if (LanguageDS.Tables.Count == 0) 
				{
					if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("TranslateControls --> No tables found exiting...."); }
					return; 
				}
				if (LanguageDS.Tables[0].Rows.Count == 0) 
				{
					if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("TranslateControls --> No rows found exiting...."); }
					return; 
				}

				if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("TranslateControls --> Lenght:"); }

				for ( int i = 0; i < controlsCollection.Count; i++)
				{
					// The try around each control lets one failing control be logged while the
					// loop goes on to the next.
					try
					{
						// The GetType() comparison is exact, so subclasses of Label are not
						// translated.
						if (controlsCollection[i].GetType() == typeof(Label))
						{
							Label controlLabel = (Label)controlsCollection[i];
							DataRow dr;

							// Rows.Find searches on the table's primary key, so keys must be
							// unique control IDs.
							dr = LanguageDS.Tables[0].Rows.Find(controlLabel.ID);
							if (dr != null) ((Label)controlsCollection[i]).Text = dr["transtext"].ToString();
							dr = LanguageDS.Tables[0].Rows.Find("TT_" + controlLabel.ID);
							if (dr != null) ((WebControl)controlsCollection[i]).ToolTip = dr["transtext"].ToString();
						}
                    }
                    catch (Exception Ex)
                    {
                        if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("TranslateControls failed on Control " + controlsCollection[i].ClientID); }
                    }
				}
			}
			catch (Exception e)
			{
				string tmpErr = e.Message.ToString();
				if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("TranslateControls barfed --> " + tmpErr, false); }
			}
		}

		/// <summary>
		/// Walks the control tree depth first and handles Label, Button, Image, CheckBox and
		/// HtmlTableCell by exact type. An exception is caught by the call handling that level, so
		/// it stops the remaining siblings there while the parent's loop carries on.
		/// </summary>
		public void TranslateControlsRecursive(ControlCollection controlsCollection)
		{
			try
			{
				if (LanguageDS.Tables.Count == 0) return;
				if (LanguageDS.Tables[0].Rows.Count == 0) return;

				for (int i = 0; i < controlsCollection.Count; i++)
				{
					if (controlsCollection[i].GetType() == typeof(Label))
					{
						Label controlLabel = (Label)controlsCollection[i];
						DataRow dr;

						dr = LanguageDS.Tables[0].Rows.Find(controlLabel.ID);
						if (dr != null) ((Label)controlsCollection[i]).Text = dr["transtext"].ToString();
						dr = LanguageDS.Tables[0].Rows.Find("TT_" + controlLabel.ID);
						if (dr != null) ((WebControl)controlsCollection[i]).ToolTip = dr["transtext"].ToString();
					}

					if (controlsCollection[i].GetType() == typeof(Button))
					{
						Button controlButton = (Button)controlsCollection[i];
						DataRow dr;

						dr = LanguageDS.Tables[0].Rows.Find(controlButton.ID);
						if (dr != null) ((Button)controlsCollection[i]).Text = dr["transtext"].ToString();
						dr = LanguageDS.Tables[0].Rows.Find("TT_" + controlButton.ID);
						if (dr != null) ((WebControl)controlsCollection[i]).ToolTip = dr["transtext"].ToString();
					}

					// Only the tooltip of an image is set, in this order of precedence: TT_ plus
					// the ID, then the ID plus "-Tooltip", then the bare ID. For imgHelp, a
					// TT_imgHelp row wins even if imgHelp-Tooltip and imgHelp rows also exist.
					if (controlsCollection[i].GetType() == typeof(Image))
					{
						Image controlImage = (Image)controlsCollection[i];
						bool translated = false;
						DataRow dr;

						dr = LanguageDS.Tables[0].Rows.Find("TT_" + controlImage.ID);
						if (dr != null)
						{
							translated = true;
							((WebControl)controlsCollection[i]).ToolTip = dr["transtext"].ToString();
						}
						else
						{
							dr = LanguageDS.Tables[0].Rows.Find(controlImage.ID + "-Tooltip");
							if (dr != null)
							{
								translated = true;
								((WebControl)controlsCollection[i]).ToolTip = dr["transtext"].ToString();
							}
						}

						if (!translated)
						{
							dr = LanguageDS.Tables[0].Rows.Find(controlImage.ID);
							if (dr != null)
							{
								((WebControl)controlsCollection[i]).ToolTip = dr["transtext"].ToString();
							}
						}
					}

					if (controlsCollection[i].GetType() == typeof(CheckBox))
					{
						CheckBox controlCheckBox = (CheckBox)controlsCollection[i];
						DataRow dr;

						dr = LanguageDS.Tables[0].Rows.Find(controlCheckBox.ID);
						if (dr != null) ((CheckBox)controlsCollection[i]).Text = dr["transtext"].ToString();
						dr = LanguageDS.Tables[0].Rows.Find("TT_" + controlCheckBox.ID);
						if (dr != null) ((WebControl)controlsCollection[i]).ToolTip = dr["transtext"].ToString();
					}

					// A table cell only gets a Title attribute. The ID plus "-Tooltip" row is
					// added second, so it takes precedence when both rows exist.
					if (controlsCollection[i].GetType() == typeof(System.Web.UI.HtmlControls.HtmlTableCell))
					{
						System.Web.UI.HtmlControls.HtmlTableCell tempTableCell = (System.Web.UI.HtmlControls.HtmlTableCell)controlsCollection[i];
						DataRow dr;

						dr = LanguageDS.Tables[0].Rows.Find(tempTableCell.ID);
						if (dr != null) tempTableCell.Attributes.Add("Title", dr["transtext"].ToString());
						dr = LanguageDS.Tables[0].Rows.Find(tempTableCell.ID + "-Tooltip");
						if (dr != null) tempTableCell.Attributes.Add("Title", dr["transtext"].ToString());
					}


					// Descends into every child collection, including those of controls that
					// matched no type above.
					if (controlsCollection[i].Controls != null)
					{
						TranslateControlsRecursive(controlsCollection[i].Controls);
					}

				}
			}
			catch (Exception e)
			{
				string tmpErr = e.Message.ToString();
				if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("TranslateControls barfed --> " + tmpErr, false); }
			}
		}

		/// <summary>
		/// Passes the form's own Container so the ToolTip components created below belong to it; a
		/// form without one gets a new Container.
		/// </summary>
		public void TranslateControls(Form inForm)
		{
			System.Windows.Forms.Control.ControlCollection cc = inForm.Controls;
			TranslateControls(inForm.Container ?? new Container(), cc);
		}

		/// <summary>
		/// Matches controls by Name and recurses into each control's children, using the same
		/// container for every ToolTip it creates.
		/// </summary>
		public void TranslateControls(IContainer container, System.Windows.Forms.Control.ControlCollection controlsCollection)
		{
			try
			{
				if (LanguageDS.Tables.Count == 0) return;
				if (LanguageDS.Tables[0].Rows.Count == 0) return;

				foreach (System.Windows.Forms.Control c in controlsCollection)
				{
					DataRow dr;
					DataRow drL1 = null;
					DataRow drL2 = null;

					if (c.Name != null)
					{
						// The _L1 and _L2 rows are only consulted when the row for the plain Name
						// also exists.
						drL1 = LanguageDS.Tables[0].Rows.Find(c.Name + "_L1");
						drL2 = LanguageDS.Tables[0].Rows.Find(c.Name + "_L2");
						dr = LanguageDS.Tables[0].Rows.Find(c.Name);

						if (dr != null)
						{
							try
							{
								PropertyInfo p = null;
								p = c.GetType().GetProperty("Title", BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
								// If the control has a Title property, Title gets the _L1 text
								// when that row exists and the plain text otherwise, and an _L2
								// row sets SubTitle when the type has one. Without Title, an _L1
								// row goes to Text, and otherwise the plain row does. For example,
								// btnOk with rows btnOk and btnOk_L1 and no Title property shows
								// the btnOk_L1 text.
								if (drL1 != null || p != null)
								{
									if (p != null)
									{
										if (drL1 != null)
										{
											p.SetValue(c, drL1["transtext"].ToString(), null);
										}
										else
										{
											p.SetValue(c, dr["transtext"].ToString(), null);
										}

										if (p != null && drL2 != null)
										{
											p = c.GetType().GetProperty("SubTitle", BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
											if (p != null)
											{
												p.SetValue(c, drL2["transtext"].ToString() ?? dr["transtext"].ToString(), null);
											}
										}
									}
									else
									{
										p = c.GetType().GetProperty("Text", BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
										p.SetValue(c, drL1["transtext"].ToString(), null);
									}
								}
								else
								{
									p = c.GetType().GetProperty("Text", BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
									p.SetValue(c, dr["transtext"].ToString(), null);
								}
							}
							catch { }
						}


						// The tooltip lookup runs whether or not the plain Name row exists. Each
						// call creates a new ToolTip registered with the container, so translating
						// the same form again adds another component.
						dr = LanguageDS.Tables[0].Rows.Find(c.Name + "-Tooltip");
						if (dr != null)
						{
							try
							{
								ToolTip tt = new System.Windows.Forms.ToolTip(container);
								tt.SetToolTip(c, dr["transtext"].ToString());
								tt.Active = true;
							}
							catch { }
						}
					}


					// Recursion visits every nested control, such as controls inside panels or
					// group boxes.
					if (c.Controls != null)
					{
						TranslateControls(container, c.Controls);
					}
				}
			}
			catch (Exception e)
			{
				string tmpErr = e.Message.ToString();
				if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("TranslateControls barfed --> " + tmpErr, false); }
			}
		}

		/// <summary>
		/// Removes this language from the shared cache. This instance keeps its loaded data, and
		/// the next LoadLanguage for the language builds a new instance that reads the file again.
		/// </summary>
		public void Reload()
		{
			Reload(LoadedLanguage);
		}

		/// <summary>
		/// Returns given label in translated form
		/// </summary>
		public string TranslateString(string astrName, string astrDefault)
		{
			if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("TranslateString " + astrName + " , " + astrDefault, false); }
			try
			{
				if (LanguageDS.Tables.Count == 0) { return astrDefault; }
				if (LanguageDS.Tables[0].Rows.Count == 0) { return astrDefault; }

				DataRow dr = LanguageDS.Tables[0].Rows.Find(astrName);
				if (dr != null)
				{
					// Both return paths turn the two-character sequence backslash-n into a real
					// newline, so "A\nB" stored literally renders on two lines. The default is
					// returned when the data is empty, no row matches, or the lookup throws.
					return dr["transtext"].ToString().Replace("\\n", "\n");
				}
			}
			catch (Exception e)
			{
				string tmpErr = e.Message.ToString();
				if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("TranslateString barfed --> " + tmpErr, false); }
			}
			if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("TranslateString no translation found --> default: ", false); }
			return astrDefault.Replace("\\n", "\n");
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Holds one cached instance per language string. The list is searched linearly with exact,
		/// case-sensitive string equality.
		/// </summary>
		static List<Translation> _languages = new List<Translation>();

		/// <summary>
		/// Uses the connection's current Language as the cache key, so a language change on the
		/// connection yields a different instance.
		/// </summary>
		public static Translation LoadLanguage()
		{
			lock (_lock)
			{
				foreach (Translation translation in _languages)
				{
					if (translation.LoadedLanguage == ManagedConnection.Instance.Language)
					{
						return translation;
					}
				}
				Translation newTranslation = new Translation(ManagedConnection.Instance.Language);
				_languages.Add(newTranslation);
				return newTranslation;
			}
		}

		public static Translation LoadLanguage(string inLanguage)
		{
			lock (_lock)
			{
				foreach (Translation translation in _languages)
				{
					if (translation.LoadedLanguage == inLanguage)
					{
						return translation;
					}
				}
				Translation newTranslation = new Translation(inLanguage);
				_languages.Add(newTranslation);
				return newTranslation;
			}
		}

		/// <summary>
		/// The cache is keyed by language only. If the language is already cached,
		/// inLanguageFileLocation is ignored and the instance keeps its earlier folder.
		/// </summary>
		public static Translation LoadLanguage(string inLanguage, string inLanguageFileLocation)
		{
			lock (_lock)
			{
				foreach (Translation translation in _languages)
				{
					if (translation.LoadedLanguage == inLanguage)
					{
						return translation;
					}
				}
				Translation newTranslation = new Translation(inLanguage, inLanguageFileLocation);
				_languages.Add(newTranslation);
				return newTranslation;
			}
		}

		/// <summary>
		/// Swaps in an empty list. Instances already handed out keep their loaded data.
		/// </summary>
		public static void ReloadAllLanguages()
		{
			_languages = new List<Translation>();
		}

		/// <summary>
		/// Also clears the connection's language and file location, so parameterless construction
		/// afterwards depends on those being set again.
		/// </summary>
		public static void Reset()
		{
			lock (_lock)
			{
				_languages = new List<Translation>();
				ManagedConnection.Instance.Language = null;
				ManagedConnection.Instance.LanguageFileLocation = null;
				ManagedConnection.Instance.ResetLocalizedInfo();
			}
		}

		/// <summary>
		/// Removes the last cached instance whose language matches. If none matches, Remove(null)
		/// finds nothing and the list is unchanged.
		/// </summary>
		public static void Reload(string inLanguage)
		{
			lock (_lock)
			{
				Translation toDelete = null;
				foreach (Translation translation in _languages)
				{
					if (translation.LoadedLanguage == inLanguage)
					{
						toDelete = translation;
					}
				}
				_languages.Remove(toDelete);
			}
		}

		#endregion

		#region Multi Language Label Methods

		/// <summary>
		/// One lock guards the cache and the label helpers. The label methods call each other while
		/// holding it, which works because a C# lock can be re-entered by the thread that holds it.
		/// </summary>
		static object _lock = new object();

		/// <summary>
		/// Returns the packed labels of the first metadata entry whose ObjectTypeCode equals the
		/// code, and skips null entries. It returns null when nothing matches, or when an entry's
		/// ObjectTypeCode has no value, because reading Value then throws and the catch ends the
		/// search.
		/// </summary>
		public static string CreateMultiLanguageLabels(int inEntityTypeCode, EntityMetadata[] inMetaData)
		{
			lock (_lock)
			{
				try
				{
					foreach (EntityMetadata metaData in inMetaData)
					{
						if (metaData != null)
						{
							if (metaData.ObjectTypeCode.Value == inEntityTypeCode)
							{
								return CreateMultiLanguageLabels(metaData);
							}
						}
					}
				}
				catch { }

				return null;
			}
		}

		/// <summary>
		/// Appends "code:label;" for each localized label in order, so two labels give
		/// "7:Alpha;9:Beta;". It returns an empty string when there are no localized labels and
		/// null if reading the labels throws.
		/// </summary>
		public static string CreateMultiLanguageLabels(EntityMetadata inEMD)
		{
			lock (_lock)
			{
				try
				{
					Microsoft.Xrm.Sdk.Label displayName = inEMD.DisplayName;
					string tempLabel = string.Empty;

					foreach (Microsoft.Xrm.Sdk.LocalizedLabel ll in displayName.LocalizedLabels)
					{
						tempLabel += ll.LanguageCode + ":" + ll.Label + ";";
					}

					return tempLabel;
				}
				catch { }
				return null;
			}
		}

		public static string GetMultiLanguageLabels(string label)
		{
			lock (_lock)
			{
				if (Debugger.DebuggingIsActive)
				{
					ManagedConnection.Instance.DebugMsg("GetMultiLanguageLabels default language");
				}

				// The code stays 0 if reading the user language throws, and the overload below
				// then usually falls back to the first label.
				int languageCode = 0;
				try
				{
					languageCode = ManagedConnection.Instance.CRMLocalizedUserLanguageCode;
				}
				catch (Exception)
				{
					if (Debugger.DebuggingIsActive)
					{
						ManagedConnection.Instance.DebugMsg("CRMLocalizedUserLanguageCode MUST be succesfully preloaded");
					}
				}
				
				return GetMultiLanguageLabels(label, languageCode);
			}
		}

		public static string GetMultiLanguageLabels(string label, ManagedConnection inConnection)
		{
			lock (_lock)
			{
				if (Debugger.DebuggingIsActive)
				{
					ManagedConnection.Instance.DebugMsg("GetMultiLanguageLabels default language");
				}
				
				int languageCode = 0;
				try
				{
					// The code is read from the given connection, while debug messages still go
					// through the shared instance.
					languageCode = inConnection.CRMLocalizedUserLanguageCode;
				}
				catch (Exception)
				{
					if (Debugger.DebuggingIsActive)
					{
						ManagedConnection.Instance.DebugMsg("CRMLocalizedUserLanguageCode MUST be succesfully preloaded");
					}
				}
				
				return GetMultiLanguageLabels(label, languageCode);
			}
		}

		/// <summary>
		/// Get specified Text in the specified language code.
		/// </summary>
		/// <param name="inLabel">Multi Language Textstring</param>
		/// <param name="inLanguagecode">Language Code</param>
		/// <returns>Text in specified language code and if not found, the first language</returns>
		public static string GetMultiLanguageLabels(string inLabel, int inLanguagecode)
		{
			lock (_lock)
			{
				try
				{
					// Each entry is "code:text", and empty pieces from a trailing ";" are dropped.
					// For "7:Alpha;9:Beta;", code 9 returns "Beta".
					foreach (string eachLabel in inLabel.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
					{
						int tempParseInt = 0;
						// An entry with a prefix that cannot be parsed, or with no colon, leaves
						// 0. When the requested code is 0, such an entry matches and is returned
						// from just after its first colon, or whole if it has none.
						try { tempParseInt = int.Parse(eachLabel.Substring(0, eachLabel.IndexOf(':'))); }
						catch { }

						if (tempParseInt == inLanguagecode)
						{
							return eachLabel.Substring(eachLabel.IndexOf(':') + 1);
						}
					}
					// no language code found for inLanguagecode.
					// return first language
					try
					{
						// Fallback for an unmatched code: take the text after the first colon and
						// stop at the next ";". For "7:Alpha;9:Beta;" and code 5, the result is
						// "Alpha".
						if (inLabel.IndexOf(':') > -1)
						{
							string returnStr = inLabel.Substring(inLabel.IndexOf(':') + 1);
							// A single entry with no ";", such as "7:Alpha", makes this Substring
							// throw, and the catch then returns the whole input.
							returnStr = returnStr.Substring(0, returnStr.IndexOf(';'));
							return returnStr;
						}
					}
					catch { }
					// Input with no colon at all is returned unchanged, so a plain untagged label
					// passes through as is.
					return inLabel;
				}
				catch { }
				// Reached when the split itself throws, for example on a null label.
				return null;
			}
		}

		#endregion
	}
}
