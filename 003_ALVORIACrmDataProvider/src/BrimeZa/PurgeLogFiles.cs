/*
 * Deletes old debug log, zip and other listed files from a log folder and its related directories,
 * based on their last write time. Callers first register extra relative folders and search
 * patterns through the EnableAdditionalFileExtensions overloads, which all feed one lazily built
 * static map. PurgeDebugFolder then gathers candidate files from that map and, unless
 * PurgeAllUsers is set, from the log file's own name prefix. Only after every candidate is
 * gathered does it delete those older than MaximumZipFileAgeInDays. The interfaces at the end
 * describe the debugger and debug-data members used alongside this purge.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ALVORIA.CrmDataProvider.BrimeZa {
	/// <summary>
	/// To Add new file extensions either through configuration or Code. Add them line or files to PurgeLogFiles.EnableAdditionalFileExtensions
	/// </summary>
	public class PurgeLogFiles {
		/// <summary>
		/// General Config Setup
		/// </summary>
		static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> _includedFileExtensions = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>() {
			{ ".", new System.Collections.Generic.List<string>() { "debug_*.zip", "debug_*.log", "staticlog_*.log" } }
		};

		/// <summary>
		/// Built on first read only, so PurgeAllUsers is checked once; changing it later does not
		/// rebuild the map. Keys are relative folder names, lowercased, and values are search
		/// patterns.
		/// </summary>
		public static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> CurrentlyEnabledExtensions {
			get {
				if (_currentlyEnabledExtensions == null) {
					if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.PurgeAllUsers) {
						PurgeLogFiles._currentlyEnabledExtensions =
					   new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>()
							 .Union(PurgeLogFiles._includedFileExtensions)
							 .ToDictionary(ks => ks.Key.ToLower(), ks => ks.Value);
					}
					else {
						PurgeLogFiles._currentlyEnabledExtensions = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
					}
				}
				return PurgeLogFiles._currentlyEnabledExtensions;
			}
		}
		private static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> _currentlyEnabledExtensions = null;
		/// <summary>
		/// Product Specific: Files can only be created by a ALVORIA Product or Failing Extensions which definetly uses ALVORIA Code
		/// </summary>
		static System.Collections.Generic.Dictionary<eProduct, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>> _productSpecificFileExtensions = new System.Collections.Generic.Dictionary<eProduct, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>>() {
			{ eProduct.AttachmentExtractor, new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>() { { ".", new System.Collections.Generic.List<string>() { "*.csv" } } } }
		  , { eProduct.AutoMerge, new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>() { { "..", new System.Collections.Generic.List<string>() { "result*.docx", "result*.pdf", "result*.png" } } } }
		};

		/// <summary>
		/// Only AttachmentExtractor and AutoMerge have entries; any other product adds nothing.
		/// Exceptions are swallowed here, unlike in the list overload.
		/// </summary>
		public static void EnableAdditionalFileExtensions(eProduct inDefaultsForProduct) {
			try {
				if (_productSpecificFileExtensions.ContainsKey(inDefaultsForProduct)) {
					PurgeLogFiles.EnableAdditionalFileExtensions(_productSpecificFileExtensions[inDefaultsForProduct]);
				}
			}
			catch {

			}
		}
		/// <summary>
		/// Adds Additional Extensions to be deleted while Debugging.
		/// </summary>
		/// <param name="inExtensions"></param>
		public static void EnableAdditionalFileExtensions(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> inExtensions) {
			// Null or empty input is a no-op; the list overload has no such check and would throw
			// on null.
			if (inExtensions == null || inExtensions.Count() == 0){
				return;
			}
			// Each path and pattern pair becomes a one-pattern list, so the same path given twice
			// merges under one key.
			EnableAdditionalFileExtensions(inExtensions.Select(kvp => new KeyValuePair<string, List<string>>(kvp.Key, new List<string> { kvp.Value })));
		}
		/// <summary>
		/// Adds Additional Extensions to be deleted while Debugging.
		/// </summary>
		/// <param name="inPath"></param>
		/// <param name="inFilter"></param>
		public static void EnableAdditionalFileExtensions(string inPath=".", string inFilter= "*.log") {
			EnableAdditionalFileExtensions(new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>() {
					new KeyValuePair<string, string>(inPath, inFilter)
				});
		}

		/// <summary>
		/// Keys are lowercased before lookup, so "Logs" and "logs" share one entry. Patterns are
		/// appended without removing duplicates.
		/// </summary>
		public static void EnableAdditionalFileExtensions(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>>> inExtensions) {
			foreach (var kvp in inExtensions) {
				if (!CurrentlyEnabledExtensions.ContainsKey(kvp.Key.ToLower())) {
					CurrentlyEnabledExtensions.Add(kvp.Key.ToLower(), new System.Collections.Generic.List<string>());
				}				
				CurrentlyEnabledExtensions[kvp.Key.ToLower()].AddRange(kvp.Value);
			}
		}
		/// <summary>
		/// Purge log and zip files, that are older than currentyl set days.
		/// </summary>
		public static void PurgeDebugFolder(string inFullPathOfLog) {
			// Splits a full log path into its folder and file name, so
			// "C:\\logs\\appliog_42-7.log" purges in "C:\\logs" using "appliog_42-7.log".
			PurgeDebugFolder(Path.GetDirectoryName(inFullPathOfLog), Path.GetFileName(inFullPathOfLog));
		}

		public static void PurgeDebugFolder(string inFolderName, string inFileName) {
			try {
				// A bare file name gives an empty folder from GetDirectoryName, so nothing is
				// purged.
				if (string.IsNullOrEmpty(inFolderName)) {
					return;
				}
				System.Collections.Generic.List<string> tmpFiles = new System.Collections.Generic.List<string>();
				if (System.IO.Directory.Exists(inFolderName)) {
					// In per-user mode the current log's own prefix limits which .zip and .log
					// files are matched, in addition to the enabled map.
					if (!ALVORIA.CrmDataProvider.PerfectCoding.Debugger.PurgeAllUsers) {
						string tmpFileInfo = System.IO.Path.GetFileNameWithoutExtension(inFileName);
						// Scans from the end, stripping trailing digits, '_' and '-'. For
						// "appliog_42-7" it stops at 'g' (index 6), steps forward to 7 and keeps
						// "appliog". An empty name, or one made only of those characters, throws
						// here or in Substring, and the outer catch ends the purge without
						// deleting anything.
						int tmpCounterJustDigits = tmpFileInfo.Length - 1;
						//Do not delete other users logs, even if they start with the same letters.
						do {
							if (!char.IsNumber(tmpFileInfo[tmpCounterJustDigits]) && tmpFileInfo[tmpCounterJustDigits] != '_' && tmpFileInfo[tmpCounterJustDigits] != '-') {
								tmpCounterJustDigits++;
								break;
							}
							tmpCounterJustDigits--;
						} while (tmpCounterJustDigits >= 0);
						// When the last character is already a letter the counter equals the
						// length, and the whole name is kept.
						if (tmpCounterJustDigits < tmpFileInfo.Length) {
							tmpFileInfo = tmpFileInfo.Substring(0, tmpCounterJustDigits);
						}
						// Prefixes of six characters or fewer are not searched at all. This keeps
						// short stems from matching too many files.
						if (tmpFileInfo.Length > 6) {
							tmpFiles.AddRange(Directory.GetFiles(inFolderName, $"{tmpFileInfo}*.zip", ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DeleteOldZipFilesSearchOption));
							tmpFiles.AddRange(Directory.GetFiles(inFolderName, $"{tmpFileInfo}*.log", ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DeleteOldZipFilesSearchOption));
						}
					}
					// Each key is combined with the log folder, so "." searches the folder itself
					// and ".." its parent. A missing folder makes GetFiles throw, so no file is
					// deleted in that call.
					foreach (var kvp in CurrentlyEnabledExtensions) {
						foreach (var ext in kvp.Value) {
							tmpFiles.AddRange(Directory.GetFiles(System.IO.Path.Combine(inFolderName, kvp.Key), ext, ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DeleteOldZipFilesSearchOption));
						}
					}

					//Delete every file, that is older
					foreach (string fileName in tmpFiles) {
						System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName);
						DateTime fileInfoWriteTime = fileInfo.LastWriteTimeUtc;
						DateTime utcNow = System.DateTime.Now;
						utcNow = utcNow.ToUniversalTime();
						// Math.Abs treats a negative setting like a positive one. With 14 days, a
						// file last written more than 14 days ago is deleted. A failed delete is
						// ignored and the loop continues.
						if (fileInfoWriteTime < utcNow.AddDays(Math.Abs(ALVORIA.CrmDataProvider.PerfectCoding.Debugger.MaximumZipFileAgeInDays) * -1)) {
							try {
								System.IO.File.Delete(fileName);
							}
							catch {

							}
						}
					}
				}
			}
			catch (Exception) {
			}
		}

		static object padlock = new object();

		/// <summary>
		/// Products before Utilities number from 0 upward; Utilities, LicensePortal and Undefined
		/// have fixed values 98, 99 and 100.
		/// </summary>
		public enum eProduct { TelephoneIntegration, DocumentsCorePack, ActivityTools, GroupCalendar, PowerSearch, AutoMerge, ReadOnlySnapIn, FetchGenerator, Alerts, DashBoard, Plugin, SmartBar, Accounting, AttachmentExtractor,SPSecurity,DataCompression, Utilities = 98, LicensePortal = 99, Undefined = 100 }
	}
}

namespace ALVORIA.CrmDataProvider.PerfectCoding {
	using System;
	using System.Text;

	/// <summary>
	/// Logging contract exposing three line-writing events, messages, errors, parameters and
	/// member-scope ending. It also records the last exception and whether logging is active.
	/// </summary>
	public interface IDebugger {
		event ALVORIA.CrmDataProvider.PerfectCoding.Debugger.WriteLogLine OnWriteLogLine;
		event ALVORIA.CrmDataProvider.PerfectCoding.Debugger.WriteLogLineExtension OnWriteLogLineExtension;
		event ALVORIA.CrmDataProvider.PerfectCoding.Debugger.WriteLogLineSource OnWriteLogLineSource;
		void Information(string msg);
		void Error(Exception ex);
		void Error(string errorMessage);
		void Error(string Information, Exception ex);
		void Parameters(params object[] prm);
		void Write(DebugLine msg);
		void InnerError(Exception ex);
		void StopMemberDebugging();
		void StopMemberDebugging(string dbgFinallyMsg);

		bool Active { get; }
		Exception LastException { get; set; }
	}

	/// <summary>
	/// Adds the call that starts debugging for a named member, pairing with StopMemberDebugging
	/// from IDebugger.
	/// </summary>
	public interface IStaticDebugger : IDebugger {
		void StartMemberDebugging(string memberName, string additionalMessage);
	}

	/// <summary>
	/// Per-request debug data: a log file counter, the accumulated message text and a request
	/// identifier.
	/// </summary>
	public interface IDebugDataExtensionBase {
		int LogFileCounter { get; set; }
		StringBuilder DebugMessage { get; }
		Guid LocalRequestID { get; }
	}
}
