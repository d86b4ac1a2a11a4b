using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;
using DPRegistryController = ALVORIA.CrmDataProvider.DPController.DPRegistryController;
using FetchAll = ALVORIA.CrmDataProvider.WebService.FetchAll;
using IDebugger = ALVORIA.CrmDataProvider.PerfectCoding.IDebugger;
using IGraphApi = ALVORIA.MSGraphAPI.IGraphApi;
using InitParameters = ALVORIA.CrmDataProvider.Helper.InitParameters;
using JSONGraphError = ALVORIA.MSGraphAPI.JSONGraphError;
using MsGraphAPI = ALVORIA.MSGraphAPI.MsGraphAPI;
using Settings = ALVORIA.CrmDataProvider.Titan.Settings;
using Trace = System.Diagnostics.Trace;
using User = ALVORIA.MSGraphAPI.User;
using XmlHelper = ALVORIA.CrmDataProvider.Helper.XmlHelper;

namespace ALVORIA.CrmDataProvider.Licensing
{
	public sealed class LicenseHelperDotNet
	{
		private static string _ResetThreadName;

		public static string LTMCSettingsKey;

		private static int _LocalTeamMemberCacheTimeout;

		public static readonly Dictionary<int, string> KnownSKUTypes;

		public static readonly Dictionary<int, string> KnownCalTypes;

		private static readonly Guid _Return_Data_Policy;

		private static readonly Dictionary<Guid, string> _AppModulePrivileges;

		private static string _RoleFilter;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static LicenseHelperDotNet()
		{
			_ResetThreadName = dx.ars(-1282852237);
			LTMCSettingsKey = dx.ars(-1282852276);
			// Default of 168 hours, that is seven days. GetTeamMemberCountLocalCache reads its
			// lifetime from the connection's LocalTMCacheTTL, not from this field.
			_LocalTeamMemberCacheTimeout = 168;
			Dictionary<int, string> dictionary = new Dictionary<int, string>();
			dictionary.Add(-1, dx.ars(-1282852309));
			dictionary.Add(1, dx.ars(-1282852293));
			dictionary.Add(2, dx.ars(-1282852340));
			dictionary.Add(3, dx.ars(-1282852127));
			dictionary.Add(4, dx.ars(-1282852150));
			dictionary.Add(5, dx.ars(-1282852192));
			dictionary.Add(6, dx.ars(-1282852167));
			dictionary.Add(7, dx.ars(-1282852202));
			dictionary.Add(8, dx.ars(-1282852483));
			dictionary.Add(9, dx.ars(-1282852518));
			dictionary.Add(10, dx.ars(-1282852557));
			dictionary.Add(11, dx.ars(-1282852599));
			dictionary.Add(12, dx.ars(-1282852380));
			dictionary.Add(13, dx.ars(-1282852355));
			dictionary.Add(14, dx.ars(-1282852396));
			dictionary.Add(15, dx.ars(-1282852430));
			dictionary.Add(16, dx.ars(-1282852468));
			dictionary.Add(17, dx.ars(-1282852763));
			dictionary.Add(18, dx.ars(-1282852781));
			dictionary.Add(19, dx.ars(-1282852831));
			dictionary.Add(20, dx.ars(-1282852809));
			dictionary.Add(21, dx.ars(-1282852834));
			dictionary.Add(22, dx.ars(-1282852618));
			dictionary.Add(23, dx.ars(-1282852664));
			dictionary.Add(24, dx.ars(-1282852702));
			dictionary.Add(25, dx.ars(-1282852684));
			dictionary.Add(26, dx.ars(-1282852722));
			dictionary.Add(27, dx.ars(-1282850962));
			dictionary.Add(28, dx.ars(-1282851002));
			dictionary.Add(30, dx.ars(-1282851025));
			dictionary.Add(31, dx.ars(-1282851066));
			KnownSKUTypes = dictionary;
			Dictionary<int, string> dictionary2 = new Dictionary<int, string>();
			dictionary2.Add(-1, dx.ars(-1282852309));
			dictionary2.Add(0, dx.ars(-1282851044));
			dictionary2.Add(1, dx.ars(-1282850829));
			dictionary2.Add(2, dx.ars(-1282850876));
			dictionary2.Add(3, dx.ars(-1282850864));
			dictionary2.Add(4, dx.ars(-1282850898));
			dictionary2.Add(5, dx.ars(-1282850883));
			dictionary2.Add(6, dx.ars(-1282850931));
			dictionary2.Add(7, dx.ars(-1282851228));
			dictionary2.Add(8, dx.ars(-1282851211));
			dictionary2.Add(9, dx.ars(-1282851251));
			dictionary2.Add(10, dx.ars(-1282851239));
			dictionary2.Add(11, dx.ars(-1282851285));
			dictionary2.Add(12, dx.ars(-1282851265));
			KnownCalTypes = dictionary2;
			_Return_Data_Policy = new Guid(dx.ars(-1282855649));
			Dictionary<Guid, string> dictionary3 = new Dictionary<Guid, string>();
			dictionary3.Add(_Return_Data_Policy, dx.ars(-1282851311));
			dictionary3.Add(new Guid(dx.ars(-1282855478)), dx.ars(-1282851090));
			dictionary3.Add(new Guid(dx.ars(-1282855503)), dx.ars(-1282851128));
			dictionary3.Add(new Guid(dx.ars(-1282855524)), dx.ars(-1282851164));
			dictionary3.Add(new Guid(dx.ars(-1282855861)), dx.ars(-1282851196));
			_AppModulePrivileges = dictionary3;
			_RoleFilter = dx.ars(-1282851487);
		}

		[DllImport("kernel32.dll", EntryPoint = "GetComputerNameEx", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool GetComputerNameEx(COMPUTER_NAME_FORMAT NameType, [Out()] StringBuilder lpBuffer, ref uint lpnSize);

		/// <summary>
		/// The install date is the creation time of the directory named in the product's registry
		/// key. A missing key, a missing directory or an error gives DateTime.MinValue.
		/// </summary>
		private static DateTime GetApplicationInstallDate(Settings.eProduct inProduct)
		{
			string text = DPRegistryController.ApplicationRegistryRootByProduct(inProduct, Settings.eProductType.server);
			Microsoft.Win32.RegistryKey registryKey = null;
			registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(text);
			string text2 = null;
			if (registryKey != null)
			{
				text2 = registryKey.GetValue(dx.ars(-1282483708), string.Empty).ToString();
			}
			if (Debugger.DebuggingIsActive)
			{
				ManagedConnection.Instance.DebugMsg(dx.ars(-1282851457) + text2);
			}
			try
			{
				if (Debugger.DebuggingIsActive)
				{
					ManagedConnection.Instance.DebugMsg(dx.ars(-1282851498));
				}
				if (System.IO.Directory.Exists(text2))
				{
					if (Debugger.DebuggingIsActive)
					{
						ManagedConnection.Instance.DebugMsg(dx.ars(-1282851534));
					}
					return System.IO.Directory.GetCreationTime(text2);
				}
			}
			catch (Exception ex)
			{
				if (Debugger.DebuggingIsActive)
				{
					ManagedConnection.Instance.DebugMsg(dx.ars(-1282851560) + ex.Message);
				}
			}
			if (Debugger.DebuggingIsActive)
			{
				ManagedConnection.Instance.DebugMsg(dx.ars(-1282851336));
			}
			return DateTime.MinValue;
		}

		public static LicenseRequiredInformation CreateLicenseRequiredInformationLM(Settings.eProduct inProduct, global::System.Reflection.Assembly parentAssembly, ManagedConnection inParsedConnection, string licenseKey, Settings.SettingsEntity inSettings)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282851418), (string)null);
			}
			LicenseRequiredInformation licenseRequiredInformation = new LicenseRequiredInformation();
			JSONLicensingRules.OnDefaultJsonUnavailable += delegate
			{
				licenseRequiredInformation.JsonLicenseMessage += dx.ars(-1282852064);
			};
			inParsedConnection.ResetCrmLicenseInfo();
			inParsedConnection.EnableUserCountCache = true;
			FetchAll.FetchXML_FetchAllRecords = true;
			try
			{
				string text = null;
				if (inParsedConnection == null || !inParsedConnection.UseMsGraphCache)
				{
					try
					{
						text = inParsedConnection?.InitParameters?.GraphTenantId;
						if (string.IsNullOrEmpty(text) && inParsedConnection != null)
						{
							text = Titan.Settings.SimpleSettings.GetGraphTenantIdFromCRM(inParsedConnection, 15);
						}
					}
					catch
					{
					}
				}
				else
				{
					Guid graphTenantId = inParsedConnection.MsGraphCache.GraphTenantId;
					text = graphTenantId.ToString();
				}
				AttachGraphMessageSink(inParsedConnection, licenseRequiredInformation);
				if (!string.IsNullOrEmpty(text))
				{
					licenseRequiredInformation.LicenseSource = LicenseRequiredInformation.eLicenseSource.Azure;
				}
				LicenseResult.eLicenseType? licenseType = null;
				Settings.SettingsEntity settings = null;
				try
				{
					// The key type is read only for a non-empty key that does not match the fixed
					// pattern. A failure leaves the type null, and then both device and user
					// counts are gathered.
					if (!string.IsNullOrEmpty(licenseKey) && !System.Extensions.Like(licenseKey, dx.ars(-1282851441)))
					{
						licenseType = LicenseValidation.GetLicenseType(new LicenseRequiredInformation { LicenseKey = licenseKey }, null);
					}
				}
				catch
				{
				}
				// Devices are counted only when the type is unknown or per device. A known
				// non-device type reports zero device licences.
				if (!licenseType.HasValue || licenseType.Value == LicenseResult.eLicenseType.perDevice)
				{
					licenseRequiredInformation.UserDeviceName = GetDeviceName();
					licenseRequiredInformation.AllowedDeviceList = GetPerDeviceLicensingList(inParsedConnection, out settings, inSettings);
					licenseRequiredInformation.RequiredPerDeviceLicences = licenseRequiredInformation.AllowedDeviceList.Count;
				}
				else
				{
					licenseRequiredInformation.RequiredPerDeviceLicences = 0;
				}
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282851426) + licenseRequiredInformation.UserDeviceName);
				}
				licenseRequiredInformation.ApplicationBuildTS = GetParentAssemblyTimestamp(parentAssembly, debugger);
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282851752) + licenseRequiredInformation.ApplicationBuildTS);
				}
				// The connection's product is switched for the duration of the lookups, since the
				// settings reads below key off it.
				Settings.eProduct product = inParsedConnection.Product;
				inParsedConnection.Product = inProduct;
				string info = null;
				licenseRequiredInformation.SubscriptionNumber = false;
				if (inSettings != null)
				{
					if (inSettings.ContainsKey(dx.ars(-1282551078)))
					{
						licenseRequiredInformation.SubscriptionNumber = true;
					}
				}
				else
				{
					int? subscriptionNumberNullable = Titan.Settings.SimpleSettings.GetSubscriptionNumberNullable(inParsedConnection, inProduct, 15);
					string value;
					if (!subscriptionNumberNullable.HasValue)
					{
						value = null;
					}
					else
					{
						int valueOrDefault = subscriptionNumberNullable.GetValueOrDefault();
						value = valueOrDefault.ToString();
					}
					info = value;
					licenseRequiredInformation.SubscriptionNumber = (info != null);
				}
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282851810) + licenseRequiredInformation.RequiredPerDeviceLicences);
				}
				licenseRequiredInformation.CurrentUserHasPerUserAccess = false;
				licenseRequiredInformation.RequiredPerUserLicences = 0;
				licenseRequiredInformation.CrmVersion = inParsedConnection.CrmVersion;
				// Per-user figures are gathered for unknown or per-user keys. Any other known type
				// is treated as fully granted, with no required counts.
				if (!licenseType.HasValue || licenseType.Value == LicenseResult.eLicenseType.perUser)
				{
					string perUserLicensingField = GetPerUserLicensingField(inParsedConnection, settings);
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282851673) + perUserLicensingField);
					}
					// A field equal to the fixed "none" value or the AttachmentExtractor product
					// skips the per-user access check and count.
					if (!string.IsNullOrEmpty(perUserLicensingField) && perUserLicensingField.ToLower() != dx.ars(-1282771044) && inParsedConnection.Product != Settings.eProduct.AttachmentExtractor)
					{
						licenseRequiredInformation.CurrentUserHasPerUserAccess = CheckUserHasAccessFlagInternal(perUserLicensingField, inParsedConnection, null);
						licenseRequiredInformation.RequiredPerUserLicences = GetCrmAllRequiredPerUserLicences(perUserLicensingField, inParsedConnection);
					}
					if (inParsedConnection.Product != Settings.eProduct.AttachmentExtractor)
					{
						try
						{
							// Without a per-user field, the read-only count comes from the
							// connection instead of a CRM query.
							if (string.IsNullOrEmpty(perUserLicensingField))
							{
								licenseRequiredInformation.RequiredNumberOfPerUserReadOnlyLicences = inParsedConnection.LicenseReadOnlyUserCount;
							}
							else
							{
								licenseRequiredInformation.RequiredNumberOfPerUserReadOnlyLicences = GetCrmFullRequiredPerUserReadOnlyLicences(perUserLicensingField, inParsedConnection);
							}
						}
						catch
						{
						}
					}
				}
				else
				{
					licenseRequiredInformation.CurrentUserHasPerUserAccess = true;
					licenseRequiredInformation.RequiredPerUserLicences = 0;
					licenseRequiredInformation.RequiredNumberOfPerUserReadOnlyLicences = 0;
				}
				bool fetchByDomainId = false;
				IEnumerable<User> activeDirectoryUsers = new List<User>();
				if (inParsedConnection.Product != Settings.eProduct.AttachmentExtractor)
				{
					try
					{
						licenseRequiredInformation.RequiredNumberOfReadOnlyLicences = GetCrmFullRequiredLicences(null, inParsedConnection, out fetchByDomainId, out activeDirectoryUsers);
					}
					catch (Exception ex)
					{
						licenseRequiredInformation.IsInvalid = true;
						// A message that parses as a Graph error contributes only its inner text.
						// Messages already present, ignoring case, are not appended again.
						JSONGraphError jSONGraphError = (JSONGraphError)ex.Message;
						string value3 = null;
						if (jSONGraphError != null)
						{
							value3 = jSONGraphError.error.message;
						}
						else
						{
							value3 = ex.Message;
						}
						if ((licenseRequiredInformation.Message ?? string.Empty).IndexOf(value3, StringComparison.OrdinalIgnoreCase) < 0)
						{
							LicenseRequiredInformation licenseRequiredInformation2 = licenseRequiredInformation;
							licenseRequiredInformation2.Message = licenseRequiredInformation2.Message + dx.ars(-1282631871) + value3;
						}
					}
				}
				int countByGraph = 0;
				try
				{
					Tuple<int, List<User>> requiredLicenceCountEx = GetCrmFullAppModuleLicensesEx(inParsedConnection, out countByGraph, inParsedConnection.LicenseInfoRequest, activeDirectoryUsers);
					// When the app module call returned a user list, the site count is the number
					// of users with no DomainName. Only when the list is null does the numeric
					// Item1 apply. For example, 40 users of which 6 have blank domains gives 6,
					// whatever Item1 is.
					licenseRequiredInformation.RequiredPerSiteLicences = (requiredLicenceCountEx.Item2?.Count((User user) => string.IsNullOrWhiteSpace(user.DomainName))).GetValueOrDefault(requiredLicenceCountEx.Item1);
					if (countByGraph > 0)
					{
						licenseRequiredInformation.RequiredNumberOfReadOnlyLicences = countByGraph;
					}
				}
				catch (Exception ex2)
				{
					licenseRequiredInformation.IsInvalid = true;
					JSONGraphError jSONGraphError2 = (JSONGraphError)ex2.Message;
					string value4 = null;
					if (jSONGraphError2 != null)
					{
						value4 = jSONGraphError2.error.message;
					}
					else
					{
						value4 = ex2.Message;
					}
					if ((licenseRequiredInformation.Message ?? string.Empty).IndexOf(value4, StringComparison.OrdinalIgnoreCase) < 0)
					{
						LicenseRequiredInformation licenseRequiredInformation3 = licenseRequiredInformation;
						licenseRequiredInformation3.Message = licenseRequiredInformation3.Message + dx.ars(-1282631871) + value4;
					}
				}
				licenseRequiredInformation.RequiredLicensedBU = inParsedConnection.InitParameters.OrganisationName;
				licenseRequiredInformation.RequiredOrganizationID = inParsedConnection.InitParameters.OrganizationID.ToString();
				licenseRequiredInformation.RequiredLicensedBUFriendlyName = inParsedConnection.InitParameters.OrganisationFriendlyName;
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282854042) + licenseRequiredInformation.RequiredLicensedBU);
				}
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282854108) + licenseRequiredInformation.RequiredOrganizationID);
				}
				try
				{
					if (string.IsNullOrEmpty(licenseKey))
					{
						licenseRequiredInformation.LicenseKey = GetLicenseInformation(inParsedConnection, inProduct, settings);
					}
					else
					{
						licenseRequiredInformation.LicenseKey = licenseKey;
					}
				}
				catch
				{
				}
				if (debugger != null)
				{
					// Only the key length is logged. Every character is masked with '*'.
					debugger.Information(dx.ars(-1282853906) + (string.IsNullOrEmpty(licenseRequiredInformation.LicenseKey) ? string.Empty : new string('*', licenseRequiredInformation.LicenseKey.Length)));
				}
				licenseRequiredInformation.ProductName = getproductbystring(inProduct);
				licenseRequiredInformation.AllowedADBasedUsers = GetRequiredLicensesLocaly();
				licenseRequiredInformation.RequiredADBasedLicences = licenseRequiredInformation.AllowedADBasedUsers.Count;
				if (HttpContext.Current != null)
				{
					licenseRequiredInformation.ADBasedUserIdentity = HttpContext.Current.User.Identity.Name;
				}
				// AutoMerge takes its install date from its settings record instead of a
				// directory's creation time.
				if (inProduct != Settings.eProduct.AutoMerge)
				{
					licenseRequiredInformation.ApplicationDirectoryTS = GetApplicationInstallDate(inProduct);
				}
				else
				{
					licenseRequiredInformation.ApplicationDirectoryTS = Titan.Settings.SimpleSettings.Retrieve(inProduct, inParsedConnection).CreationTime;
				}
				try
				{
					licenseRequiredInformation.CurrentUserReadOnlyState = CheckCrmUserReadOnlyState(inParsedConnection.CrmCommunicator.GetCurrentCrmUser().UserId, inParsedConnection);
				}
				catch (Exception ex3)
				{
					licenseRequiredInformation.IsInvalid = true;
					JSONGraphError jSONGraphError3 = (JSONGraphError)ex3.Message;
					string value5 = null;
					if (jSONGraphError3 != null)
					{
						value5 = jSONGraphError3.error.message;
					}
					else
					{
						value5 = ex3.Message;
					}
					if ((licenseRequiredInformation.Message ?? string.Empty).IndexOf(value5, StringComparison.OrdinalIgnoreCase) < 0)
					{
						LicenseRequiredInformation licenseRequiredInformation4 = licenseRequiredInformation;
						licenseRequiredInformation4.Message = licenseRequiredInformation4.Message + dx.ars(-1282631871) + value5;
					}
				}
				licenseRequiredInformation.CrmIsOffline = InitParameters.IsCrmOffline;
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282853980) + licenseRequiredInformation.CrmIsOffline.ToString());
				}
				// Puts back the product the connection had on entry.
				inParsedConnection.Product = product;
			}
			catch (Exception ex4)
			{
				Trace.Write(dx.ars(-1282854304) + ex4.Message + Environment.NewLine + ex4.StackTrace);
				licenseRequiredInformation.Message = ex4.Message;
			}
			finally
			{
				// The static fetch-all flag and the connection's count cache are switched on only
				// for this run and must always be reset, or later unrelated fetches would keep
				// both on.
				if (debugger != null)
				{
					debugger.StopMemberDebugging();
				}
				inParsedConnection.EnableUserCountCache = false;
				FetchAll.FetchXML_FetchAllRecords = false;
				DetachGraphMessageSink(inParsedConnection);
			}
			return licenseRequiredInformation;
		}

		public static string ResetThreadName => _ResetThreadName;

		internal static void SetResetThreadName(string param)
		{
			_ResetThreadName = param;
		}

		public static int LocalTeamMemberCacheTimeout => _LocalTeamMemberCacheTimeout;

		private static void SetLocalTeamMemberCacheTimeout(int param)
		{
			_LocalTeamMemberCacheTimeout = param;
		}

		private static string GetDeviceName()
		{
			try
			{
				// In a web request the device is the client name from the connection rather than
				// the server's own name.
				if (HttpContext.Current != null)
				{
					string clientNameFromBootStrapper = ManagedConnection.Instance.ClientNameFromBootStrapper;
					return clientNameFromBootStrapper;
				}
				// The buffer holds 260 characters and nSize carries that length into
				// GetComputerNameEx. The result of the call is not checked, so a failure gives
				// whatever the buffer holds.
				StringBuilder stringBuilder = new StringBuilder(260);
				uint num = 260;
				GetComputerNameEx(COMPUTER_NAME_FORMAT.ComputerNameDnsFullyQualified, stringBuilder, ref num);
				return stringBuilder.ToString();
			}
			catch
			{
			}
			return string.Empty;
		}

		private static DateTime GetParentAssemblyTimestamp(global::System.Reflection.Assembly inParentAssemblyNullMeansDefault, IDebugger debugger)
		{
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282854314));
			}
			global::System.Reflection.Assembly executingAssembly = inParentAssemblyNullMeansDefault;
			if (executingAssembly == null)
			{
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282854355));
				}
				executingAssembly = global::System.Reflection.Assembly.GetExecutingAssembly();
			}
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282854174) + executingAssembly.FullName);
			}
			Version version = executingAssembly.GetName().Version;
			DateTime dateTime = new DateTime(2000, 1, 1, 0, 0, 0);
			// The build stamp is 1 January 2000 plus Build days plus Revision times two seconds.
			// For example, Build 366 and Revision 1800 give 2001-01-01 01:00:00. Revision is
			// widened to long before doubling, so the product cannot overflow int.
			dateTime += TimeSpan.FromDays((double)version.Build) + TimeSpan.FromSeconds((double)((long)version.Revision * 2L));
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282854146) + dateTime.ToString());
			}
			// The stamp is trusted only if both parts are non-zero and it lies before now. A zero
			// part or a future date means the version was not set from a build time, and the
			// current time is returned instead.
			if (version.Build != 0 && version.Revision != 0 && !(dateTime >= DateTime.Now))
			{
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282854270) + dateTime.ToString());
				}
				return dateTime;
			}
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282854181));
			}
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282854146) + dateTime.ToString());
			}
			return DateTime.Now;
		}

		private static DateTime GetParentVersionTimestamp(string inParentAssemblyNullMeansDefault, IDebugger debugger)
		{
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282854560) + inParentAssemblyNullMeansDefault);
			}
			if (string.IsNullOrWhiteSpace(inParentAssemblyNullMeansDefault))
			{
				throw new ArgumentException(dx.ars(-1282854532));
			}
			// The Version constructor throws on a malformed string. The plugin caller catches this
			// and appends the message instead of failing.
			Version executingAssemblyName = new Version(inParentAssemblyNullMeansDefault);
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282854648) + executingAssemblyName.ToString());
			}
			DateTime result = new DateTime(2000, 1, 1, 0, 0, 0);
			// Same date rule as the assembly stamp, but applied to a version string. For example,
			// "1.0.366.1800" becomes 2001-01-01 01:00:00.
			result += TimeSpan.FromDays((double)executingAssemblyName.Build) + TimeSpan.FromSeconds((double)((long)executingAssemblyName.Revision * 2L));
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282854146) + result.ToString());
			}
			// Zero build, zero revision or a date not in the past all fall back to DateTime.Now,
			// the same as GetParentAssemblyTimestamp.
			if (executingAssemblyName.Build == 0 || executingAssemblyName.Revision == 0 || result >= DateTime.Now)
			{
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282854430) + result.ToString());
				}
				return DateTime.Now;
			}
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282854270) + result.ToString());
			}
			return result;
		}

		private static bool IsValidIP(string ipAdress, IDebugger debugger)
		{
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282854435) + ipAdress);
			}
			try
			{
				string[] array = ipAdress.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				if (array.Length == 4)
				{
					for (int i = 0; i < 4; i = checked(i + 1))
					{
						try
						{
							int num = int.Parse(array[i]);
							if (num < 0 || num > 255)
							{
								return false;
							}
						}
						catch
						{
							return false;
						}
					}
					return true;
				}
			}
			catch
			{
				return false;
			}
			return false;
		}

		private static List<string> GetPerDeviceLicensingList(ManagedConnection inCrmConnection, Settings.SettingsEntity settings)
		{
			Settings.SettingsEntity inSettings = null;
			return GetPerDeviceLicensingList(inCrmConnection, out inSettings, settings);
		}

		private static List<string> GetPerDeviceLicensingList(ManagedConnection inCrmConnection, out Settings.SettingsEntity settings, Settings.SettingsEntity inSettings)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = (inCrmConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282854472), (string)null));
			}
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282854508));
			}
			settings = null;
			Settings.SettingsEntity settingsEntity = inSettings;
			if (settingsEntity == null)
			{
				settingsEntity = Settings.SettingsEntity.RetrieveSettingsEntity(inCrmConnection.Product, Settings.eProductType.server, inCrmConnection, true, false);
			}
			// The settings entity is handed back through the out parameter so later lookups in the
			// same run reuse it instead of retrieving it again.
			settings = settingsEntity;
			if (settingsEntity != null)
			{
				settingsEntity.RefreshUnsplitKey(dx.ars(-1282854841));
				string value = settingsEntity.GetValue(dx.ars(-1282854841), string.Empty, false, false);
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282854821) + value);
				}
				if (value != null)
				{
					// The setting is pipe-separated. Empty segments are dropped, so "a||b" yields
					// two devices.
					string[] array = value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
					List<string> list = new List<string>();
					string[] array2 = array;
					foreach (string text in array2)
					{
						// Entries that look like IPv4 addresses are left out of the device list.
						if (!IsValidIP(text, debugger))
						{
							// Names are normalised by turning '@' into '.' and lowercasing, so
							// comparisons against the device name are case-insensitive.
							list.Add(text.Replace('@', '.').ToLower());
						}
					}
					return list;
				}
			}
			return new List<string>();
		}

		public static bool CheckUserHasAccessFlagInternalPublic(string fldName, ManagedConnection inParsedConnection)
		{
			string fldName2 = fldName;
			ManagedConnection inCrmConnection = inParsedConnection;
			bool result = CheckUserHasAccessFlagInternal(fldName2, inCrmConnection, null);
			return result;
		}

		private static bool CheckUserHasAccessFlagInternal(string fldName, ManagedConnection inCrmConnection, string inUserTakeMeNullMeansCurrentCrmUser)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = (inCrmConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282854896), (string)null));
			}
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282854667));
			}
			if (inCrmConnection.Product == Settings.eProduct.AttachmentExtractor)
			{
				return false;
			}
			string text = string.Empty;
			DataSet data;
			if (!string.IsNullOrEmpty(inUserTakeMeNullMeansCurrentCrmUser))
			{
				Guid result;
				if (Guid.TryParse(inUserTakeMeNullMeansCurrentCrmUser, out result))
				{
					text = result.ToString();
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282854752) + text);
					}
				}
				else
				{
					Guid userId = inCrmConnection.CrmCommunicator.GetCurrentCrmUser().UserId;
					text = userId.ToString();
				}
			}
			else
			{
				Guid userId2 = inCrmConnection.CrmCommunicator.GetCurrentCrmUser().UserId;
				text = userId2.ToString();
			}
			// The field name is XML-escaped before it goes into the fetch. The user id is always a
			// formatted Guid.
			string fetchXmlQuery = dx.ars(-1282854760) + SecurityElement.Escape(fldName) + dx.ars(-1282852872) + text + dx.ars(-1282853254);
			try
			{
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282853339) + fetchXmlQuery);
				}
				string value = inCrmConnection.CrmCommunicator.Fetch(fetchXmlQuery, false, null);
				// An empty response means the fetch found nothing, so the user lacks the flag.
				// Errors likewise return false.
				if (value == string.Empty)
				{
					return false;
				}
				data = new DataSet();
				StringReader stringReader = new StringReader(value);
				data.ReadXml(stringReader);
				// The user has access when the result table exists and holds at least one row.
				if (data.Tables.Contains(dx.ars(-1282705510)))
				{
					bool num = data.Tables[dx.ars(-1282705510)].Rows.Count > 0;
					return num;
				}
			}
			catch
			{
			}
			return false;
		}

		public static string GetPerUserLicensingField(ManagedConnection inParsedConnection, Settings.SettingsEntity inSettings = null)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = (inParsedConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282854472), (string)null));
			}
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282853351));
			}
			if (inParsedConnection.Product == Settings.eProduct.AttachmentExtractor)
			{
				return null;
			}
			Settings.SettingsEntity settingsEntity = inSettings;
			if (settingsEntity == null)
			{
				settingsEntity = Settings.SettingsEntity.RetrieveSettingsEntity(inParsedConnection.Product, Settings.eProductType.server, inParsedConnection, true, false);
			}
			string text = null;
			if (settingsEntity != null)
			{
				settingsEntity.RefreshUnsplitKey(dx.ars(-1282855966));
				text = settingsEntity.GetValue(dx.ars(-1282855966), string.Empty, false, false);
				if (!string.IsNullOrEmpty(text))
				{
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282853214) + text);
					}
				}
				else
				{
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282853506));
					}
					// With no stored field, the connection's init parameter is used. The fixed
					// "none" value, in any case, is mapped to null.
					text = inParsedConnection.InitParameters.PerUserFieldName;
					if ((text ?? string.Empty).ToLower() == dx.ars(-1282771044))
					{
						text = null;
					}
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282853602) + text);
					}
				}
				// Any field ending with the fixed suffix is replaced by one fixed field name.
				if (text != null && text.ToLower().EndsWith(dx.ars(-1282856115).ToLower()))
				{
					text = dx.ars(-1282856148);
				}
				return text;
			}
			return text;
		}

		private static string GetLicenseInformation(ManagedConnection inCrmConnection, Settings.eProduct inProduct, Settings.SettingsEntity inSettings)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = (inCrmConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282853455), (string)null));
			}
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282853499));
			}
			Settings.SettingsEntity settingsEntity = inSettings;
			// Settings passed in for another product are ignored, and the correct product's
			// settings are fetched.
			if (settingsEntity == null || settingsEntity.Product != inProduct)
			{
				settingsEntity = Settings.SettingsEntity.RetrieveSettingsEntity(inProduct, Settings.eProductType.server, inCrmConnection, false, false);
			}
			if (settingsEntity != null)
			{
				settingsEntity.RefreshUnsplitKey(dx.ars(-1282747368));
				return settingsEntity.GetValue(dx.ars(-1282747368), string.Empty);
			}
			return string.Empty;
		}

		public static int GetFreePerUserLicenseCount(string inFieldName, int inGrantedPerUserLicenses, ManagedConnection inParsedConnection)
		{
			int crmAllRequiredPerUserLicences = GetCrmAllRequiredPerUserLicences(inFieldName, inParsedConnection);
			// The result is granted minus used and can be negative when more users hold the flag
			// than were granted. For example, 10 granted and 13 flagged gives -3.
			return inGrantedPerUserLicenses - crmAllRequiredPerUserLicences;
		}

		private static int GetCrmAllRequiredPerUserLicences(string inFieldName, ManagedConnection inParsedConnection)
		{
			return GetCrmFullUserCountCached(inParsedConnection, 0, inFieldName).Item1.Count;
		}

		private static int GetCrmFullRequiredPerUserReadOnlyLicences(string inFieldName, ManagedConnection inParsedConnection)
		{
			bool fetchByDomainId = false;
			return GetCrmFullRequiredLicences(inFieldName, inParsedConnection, out fetchByDomainId);
		}

		private static int GetCrmFullRequiredLicences(string inFieldName, ManagedConnection inParsedConnection, out bool fetchByDomainId)
		{
			IEnumerable<User> enu = null;
			return GetCrmFullRequiredLicences(inFieldName, inParsedConnection, out fetchByDomainId, out enu);
		}

		private static int GetCrmFullRequiredLicences(string inFieldName, ManagedConnection inParsedConnection, out bool fetchByDomainId, out IEnumerable<User> enu)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = (inParsedConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282853824), (string)null));
			}
			fetchByDomainId = false;
			IGraphApi graphApi;
			string text = null;
			bool graphEnabled = false;
			enu = new List<User>();
			if (!(inParsedConnection?.UseMsGraphCache == true))
			{
				try
				{
					text = inParsedConnection?.InitParameters?.GraphTenantId;
					if (string.IsNullOrEmpty(text) && inParsedConnection != null)
					{
						text = Titan.Settings.SimpleSettings.GetGraphTenantIdFromCRM(inParsedConnection, 15);
					}
				}
				catch
				{
				}
				graphEnabled = !string.IsNullOrEmpty(text);
			}
			else
			{
				graphEnabled = inParsedConnection.MsGraphCache.Enabled;
			}
			// Graph is consulted only when it is enabled and no per-user field is given.
			// fetchByDomainId tells callers which source produced the number.
			if (graphEnabled && string.IsNullOrEmpty(inFieldName))
			{
				fetchByDomainId = true;
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282853851));
				}
				try
				{
					graphApi = null;
					if (inParsedConnection.UseMsGraphCache && inParsedConnection.MsGraphCache.Enabled)
					{
						graphApi = inParsedConnection.MsGraphCache;
						inParsedConnection.MsGraphCache.SetAlternativeDebugger(debugger);
					}
					else
					{
						graphApi = new MsGraphAPI(new Guid(text), null, inParsedConnection.localDebugger, false, MsGraphAPI.Scope.Licensing);
					}
					if (inParsedConnection.CountUsersWithSecurityRolesOnly)
					{
						try
						{
							List<string> crmDomainNames = inParsedConnection.GetCrmDomainNames(inParsedConnection);
							bool numbersAsFailedOver = false;
							QueryExpression queryExpression = new QueryExpression(dx.ars(-1282548236));
							queryExpression.ColumnSet = new ColumnSet(dx.ars(-1282548300));
							queryExpression.Criteria.AddCondition(dx.ars(-1282548681), ConditionOperator.Equal, dx.ars(-1282853887));
							EntityCollection enc = inParsedConnection.CrmCommunicator.RetrieveMultiple(queryExpression);
							if (enc.Entities.Count > 0)
							{
								// If any returned record has the flag column set to true, the
								// Graph lookup is restricted to the CRM domain names below.
								// Otherwise all tenant users are read.
								numbersAsFailedOver = 0 < enc.Entities.Where((Entity ety) => ety.Attributes.Contains(dx.ars(-1282548300)) && Convert.ToBoolean(ety.Attributes[dx.ars(-1282548300)])).Count();
							}
							// A valid cached count short-circuits the Graph query, and enu stays
							// an empty list in that case.
							LocalLicenseCache teamMemberCountCache = GetTeamMemberCountLocalCache(inParsedConnection);
							if (teamMemberCountCache != null)
							{
								if (debugger != null)
								{
									debugger.Information(dx.ars(-1282853858) + teamMemberCountCache.TeamMemberCount + dx.ars(-1282853690) + teamMemberCountCache.TeamMemberCountCreated);
								}
								return teamMemberCountCache.TeamMemberCount;
							}
							IEnumerable<User> source = null;
							if (numbersAsFailedOver)
							{
								source = graphApi.GetUsers(crmDomainNames).Users;
							}
							else
							{
								source = graphApi.GetUsers().Users;
							}
							enu = source;
							// Only read-only users count as team members. The count is stored
							// before returning, so the next call within the TTL skips Graph.
							IEnumerable<User> enumerable2 = source.Where((User user) => user.UserIsReadOnlyUsers);
							SetTeamMemberCountLocalCache(inParsedConnection, enumerable2.Count());
							return enumerable2.Count();
						}
						catch (Exception)
						{
							if (debugger != null)
							{
								debugger.Information(dx.ars(-1282853681));
							}
							// Any failure in the role-only path falls back to the tenant's SKU
							// team licence count rather than failing the whole calculation.
							return graphApi.SkuLicense.TeamLicenseCount;
						}
					}
					return graphApi.SkuLicense.TeamLicenseCount;
				}
				catch (Exception ex2)
				{
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282864277) + ex2.Message);
					}
					// Graph failures outside the inner fallback are rethrown. Callers catch them,
					// mark the result invalid and append the message.
					throw;
				}
			}
			// Without Graph, the count is the number of CRM users returned for access mode 2.
			return GetCrmFullUserCountCached(inParsedConnection, 2, null).Item1.Count;
		}

		internal static Tuple<List<string>, Dictionary<string, List<string>>> GetCrmFullUserCountCached(ManagedConnection inParsedConnection, int inAccessModeFilter, string inPerUserFieldName)
		{
			// The cache key is the plain concatenation of filter, field name and organisation
			// name. For example, 0, "fld" and "org" give "0fldorg". Distinct inputs can therefore
			// collide if their text runs together.
			string usersCrmDomainIdKey = inAccessModeFilter + inPerUserFieldName + inParsedConnection.InitParameters.OrganisationName;
			// Only non-empty cached lists are returned. An empty result is fetched again on every
			// call while the cache is enabled.
			if (inParsedConnection.EnableUserCountCache && inParsedConnection._userCountCache.ContainsKey(usersCrmDomainIdKey) && inParsedConnection._userCountCache[usersCrmDomainIdKey].Item1.Count > 0)
			{
				return inParsedConnection._userCountCache[usersCrmDomainIdKey];
			}
			Tuple<List<string>, Dictionary<string, List<string>>> result = GetCrmFullUserCountInternal<string>(inParsedConnection, (string inFetchXml) => FetchUsersCrmDomainIdIntInternalString(inParsedConnection, inFetchXml, out bool _), (string inFetchXml, string inAggregateField, string inAggregateAlias) => FetchUsersCrmDomainIdIntInternalString(inParsedConnection, inFetchXml, out bool _, inAggregateField, inAggregateAlias), null, inAccessModeFilter, inPerUserFieldName, false);
			// Entries are added only when the key is absent. A refetched result for a key that
			// already holds an empty list is returned but not stored.
			if (inParsedConnection.EnableUserCountCache && !inParsedConnection._userCountCache.ContainsKey(usersCrmDomainIdKey))
			{
				inParsedConnection._userCountCache.Add(usersCrmDomainIdKey, result);
			}
			return result;
		}

		public static Tuple<List<T>, Dictionary<T, List<string>>> GetCrmFullUserCountInternal<T>(ManagedConnection inParsedConnection, Func<string, List<T>> fetchHandler, Func<string, string, string, Dictionary<T, List<string>>> fetchAggreagteHandler, IEqualityComparer<T> inComparer = null, int inAccessModeFilter = 0, string inPerUserFieldName = null, bool includeRoleNames = false)
		{
			// The field name is XML-escaped once here, because it is spliced into several fetch
			// strings below.
			inPerUserFieldName = SecurityElement.Escape(inPerUserFieldName);
			List<T> resultItems = new List<T>();
			List<T> desactivatedIDs = new List<T>();
			Dictionary<T, List<string>> desactivatedUsersCrmUserRoles = new Dictionary<T, List<string>>();
			// Setting the role id tag to null when role names are wanted drops that fragment from
			// the concatenations that use it.
			string w_privilegeRoleIdTag = dx.ars(-1282858880);
			if (includeRoleNames)
			{
				w_privilegeRoleIdTag = null;
			}
			string w_privilegeRoleGuidSelect = dx.ars(-1282864316);
			string w_privilegeRoleGuidTag = dx.ars(-1282864344);
			string w_privilegeRoleNameTag = dx.ars(-1282864365);
			string w_privilegeRoleIdsCollect = dx.ars(-1282864142);
			string w_privilegeRoleXml = dx.ars(-1282864169);
			string w_privilegeRoleGroup = dx.ars(-1282864563);
			string w_privilegeRoleGroupBy = dx.ars(-1282864602);
			StringBuilder stringBuilder2 = new StringBuilder();
			StringBuilder q = new StringBuilder(dx.ars(-1282864780));
			q.Append(dx.ars(-1282864860));
			q.Append(dx.ars(-1282864885));
			q.Append(dx.ars(-1282864650));
			q.Append(dx.ars(-1282864673));
			q.Append(dx.ars(-1282864764));
			q.Append(dx.ars(-1282865042));
			q.Append(dx.ars(-1282865064));
			if (!string.IsNullOrWhiteSpace(inPerUserFieldName))
			{
				q.Append(dx.ars(-1282865151) + inPerUserFieldName + dx.ars(-1282701246));
			}
			q.Append(dx.ars(-1282864928));
			q.Append(dx.ars(-1282864899) + inAccessModeFilter + dx.ars(-1282858567));
			q.Append(dx.ars(-1282865021));
			if (!string.IsNullOrWhiteSpace(inPerUserFieldName))
			{
				q.Append(dx.ars(-1282863277) + inPerUserFieldName + dx.ars(-1282863307));
			}
			q.Append(dx.ars(-1282863332));
			List<Guid> appModuleRoles = inParsedConnection.AppModuleRoles;
			if (inParsedConnection.CountUsersWithSecurityRolesOnly)
			{
				appModuleRoles = inParsedConnection.AppModuleRoles;
				q.Append(dx.ars(-1282863117) + w_privilegeRoleIdTag + dx.ars(-1282657632));
				q.Append(w_privilegeRoleGuidSelect);
				q.Append(w_privilegeRoleNameTag);
				q.Append(w_privilegeRoleIdsCollect);
				// The role id list fragment is built only when app module roles are known. A null
				// builder later makes the placeholder vanish, so the query is not restricted by
				// role.
				if ((appModuleRoles?.Count ?? 0) > 0)
				{
					stringBuilder2.Append(dx.ars(-1282863514));
					stringBuilder2.Append(dx.ars(-1282863549));
					// Each role id is wrapped in the same fixed prefix and suffix with a fixed
					// Guid format, giving one fragment per role.
					stringBuilder2.Append(string.Join(string.Empty, appModuleRoles.Select((Guid role) => dx.ars(-1282851985) + role.ToString(dx.ars(-1282629597)) + dx.ars(-1282851975)).ToArray()));
					stringBuilder2.Append(dx.ars(-1282863553));
					stringBuilder2.Append(dx.ars(-1282863594));
				}
				else
				{
					stringBuilder2 = null;
				}
				q.Append(w_privilegeRoleGuidTag);
				q.Append(dx.ars(-1282864563));
			}
			q.Append(dx.ars(-1282863388));
			q.Append(dx.ars(-1282701112));
			// The query is built with placeholder markers and then resolved twice. This first
			// version, used for the plain user list, keeps role columns only when includeRoleNames
			// is set and always drops the group-by marker.
			string fetchXML = q.ToString().Replace(w_privilegeRoleGuidSelect, includeRoleNames ? w_privilegeRoleXml : string.Empty).Replace(w_privilegeRoleGuidTag, includeRoleNames ? w_privilegeRoleGroup : string.Empty)
				.Replace(w_privilegeRoleIdsCollect, (stringBuilder2 != null) ? stringBuilder2.ToString() : string.Empty)
				.Replace(w_privilegeRoleNameTag, string.Empty);
			// This second version always selects and groups by role and never filters by the id
			// list. It feeds the aggregate handler that maps each user to role ids.
			string replacement = q.ToString().Replace(w_privilegeRoleGuidSelect, w_privilegeRoleXml).Replace(w_privilegeRoleGuidTag, w_privilegeRoleGroup).Replace(w_privilegeRoleIdsCollect, string.Empty)
				.Replace(w_privilegeRoleNameTag, w_privilegeRoleGroupBy);
			string fetchXML2 = null;
			string replacement2 = null;
			// The dictionary uses EntityOrStringUnionComparer, so keys from both groups match even
			// when T is Entity.
			Dictionary<T, List<string>> activeUsersCrmUserRoles = new Dictionary<T, List<string>>(new EntityOrStringUnionComparer<T>());
			// The second query set is built only for role-only counting. It repeats the base query
			// with extra links, and its results are kept apart as the second group of users.
			if (inParsedConnection.CountUsersWithSecurityRolesOnly)
			{
				q = new StringBuilder(dx.ars(-1282864780));
				q.Append(dx.ars(-1282864860));
				q.Append(dx.ars(-1282864885));
				q.Append(dx.ars(-1282864650));
				q.Append(dx.ars(-1282864673));
				q.Append(dx.ars(-1282864764));
				q.Append(dx.ars(-1282865042));
				q.Append(dx.ars(-1282865064));
				if (!string.IsNullOrWhiteSpace(inPerUserFieldName))
				{
					q.Append(dx.ars(-1282863366) + inPerUserFieldName + dx.ars(-1282701246));
				}
				q.Append(dx.ars(-1282864928));
				q.Append(dx.ars(-1282864899) + inAccessModeFilter + dx.ars(-1282858567));
				q.Append(dx.ars(-1282865021));
				if (!string.IsNullOrWhiteSpace(inPerUserFieldName))
				{
					q.Append(dx.ars(-1282863277) + inPerUserFieldName + dx.ars(-1282863307));
				}
				q.Append(dx.ars(-1282863332));
				q.Append(dx.ars(-1282863401));
				q.Append(dx.ars(-1282863750));
				q.Append(dx.ars(-1282863823) + w_privilegeRoleIdTag + dx.ars(-1282863658));
				q.Append(w_privilegeRoleGuidSelect);
				q.Append(w_privilegeRoleNameTag);
				q.Append(w_privilegeRoleIdsCollect);
				q.Append(w_privilegeRoleGuidTag);
				q.Append(dx.ars(-1282864563));
				q.Append(dx.ars(-1282864563));
				q.Append(dx.ars(-1282864563));
				q.Append(dx.ars(-1282863388));
				q.Append(dx.ars(-1282701112));
				fetchXML2 = q.ToString().Replace(w_privilegeRoleGuidSelect, includeRoleNames ? w_privilegeRoleXml : string.Empty).Replace(w_privilegeRoleGuidTag, includeRoleNames ? w_privilegeRoleGroup : string.Empty)
					.Replace(w_privilegeRoleIdsCollect, (stringBuilder2 != null) ? stringBuilder2.ToString() : string.Empty)
					.Replace(w_privilegeRoleNameTag, string.Empty);
				replacement2 = q.ToString().Replace(w_privilegeRoleGuidSelect, w_privilegeRoleXml).Replace(w_privilegeRoleGuidTag, w_privilegeRoleGroup)
					.Replace(w_privilegeRoleIdsCollect, string.Empty)
					.Replace(w_privilegeRoleNameTag, w_privilegeRoleGroupBy);
			}
			try
			{
				// A failure of either fetch is swallowed. Whatever was fetched before the failure
				// is still used, and an early failure leaves the lists empty.
				resultItems = fetchHandler(fetchXML);
				if (!string.IsNullOrWhiteSpace(fetchXML2))
				{
					desactivatedIDs = fetchHandler(fetchXML2);
					// For Entity results the members of the second group are tagged with a fixed
					// attribute. For other types each id gets an empty role list to be filled by
					// the aggregate step.
					if (typeof(T) == typeof(Entity))
					{
						foreach (T item in desactivatedIDs)
						{
							((Entity)(object)item).Attributes.Add(dx.ars(-1282863649), dx.ars(-1282863689));
						}
					}
					else
					{
						foreach (T item2 in desactivatedIDs)
						{
							desactivatedUsersCrmUserRoles.Add(item2, new List<string>());
						}
					}
				}
			}
			catch
			{
			}
			// Role mapping is gathered only for role-only counting without a per-user field.
			// Otherwise the returned dictionary stays empty.
			if (inParsedConnection.CountUsersWithSecurityRolesOnly && string.IsNullOrWhiteSpace(inPerUserFieldName))
			{
				try
				{
					foreach (KeyValuePair<T, List<string>> item3 in fetchAggreagteHandler(replacement, dx.ars(-1282568586), dx.ars(-1282863742)))
					{
						// The same user may appear in several aggregate rows. Role lists are
						// merged with Union, so duplicate role ids collapse.
						if (!activeUsersCrmUserRoles.ContainsKey(item3.Key))
						{
							// Role ids from the first query get one fixed suffix and those from
							// the second group another, so consumers can tell them apart in a
							// single list.
							activeUsersCrmUserRoles.Add(item3.Key, item3.Value.Select((string id) => id + dx.ars(-1282852024)).ToList());
						}
						else
						{
							activeUsersCrmUserRoles[item3.Key] = activeUsersCrmUserRoles[item3.Key].Union(item3.Value.Select((string id) => id + dx.ars(-1282852024)).ToList()).ToList();
						}
					}
					if (!string.IsNullOrWhiteSpace(replacement2))
					{
						Dictionary<T, List<string>> obj = fetchAggreagteHandler(replacement2, dx.ars(-1282568586), dx.ars(-1282863742));
						// For Entity results the Keys collection walked here was filled only in
						// the non-Entity branch above, so this loop adds nothing.
						if (typeof(T) == typeof(Entity))
						{
							foreach (T item4 in desactivatedUsersCrmUserRoles.Keys)
							{
								((Entity)(object)item4).Attributes.Add(dx.ars(-1282863649), dx.ars(-1282863689));
							}
						}
						else
						{
							foreach (KeyValuePair<T, List<string>> item5 in obj)
							{
								// Aggregate results overwrite the placeholder empty lists and add
								// users not seen before.
								desactivatedUsersCrmUserRoles[item5.Key] = item5.Value;
							}
						}
						foreach (KeyValuePair<T, List<string>> item6 in desactivatedUsersCrmUserRoles)
						{
							if (!activeUsersCrmUserRoles.ContainsKey(item6.Key))
							{
								activeUsersCrmUserRoles.Add(item6.Key, item6.Value.Select((string id) => id + dx.ars(-1282852012)).ToList());
							}
							else
							{
								activeUsersCrmUserRoles[item6.Key] = activeUsersCrmUserRoles[item6.Key].Union(item6.Value.Select((string id) => id + dx.ars(-1282852012)).ToList()).ToList();
							}
						}
					}
				}
				catch
				{
				}
			}
			List<T> items;
			if (inComparer != null)
			{
				// The two groups are merged without duplicates, using the caller's comparer when
				// one is given and default equality otherwise.
				items = resultItems.Union(desactivatedIDs, inComparer).ToList();
			}
			else
			{
				items = resultItems.Union(desactivatedIDs).ToList();
			}
			// The null check cannot fire here. The returned dictionary is always the instance
			// created above.
			return new Tuple<List<T>, Dictionary<T, List<string>>>(items, activeUsersCrmUserRoles ?? new Dictionary<T, List<string>>());
		}

		public static void ClearLocalTeamMemberCache(ManagedConnection inMC)
		{
			// Unlike ClearTeamMemberCountLocalCache, this clears the stored entry even when
			// EnableLocalTMCache is off, and does not swallow errors.
			Settings.SimpleSettings.Upsert(inMC.Product, LTMCSettingsKey, inMC, string.Empty);
		}

		public static LocalLicenseCache GetTeamMemberCountLocalCache(ManagedConnection inMC)
		{
			if (!inMC.EnableLocalTMCache)
			{
				return null;
			}
			try
			{
				// A thread named ResetThreadName always misses the cache, so a reset run recounts
				// from Graph instead of reusing the stored number.
				if (Thread.CurrentThread.Name == ResetThreadName)
				{
					return null;
				}
				// The stored value is text produced by LocalLicenseCache.Save. Blank text means
				// cleared or never set. A value that fails to load is swallowed and treated as no
				// cache.
				string text = Settings.SimpleSettings.RetrieveSingleSettingsKey(inMC.Product, LTMCSettingsKey, inMC, null);
				if (!string.IsNullOrWhiteSpace(text))
				{
					LocalLicenseCache localLicenseCache = LocalLicenseCache.Load(text);
					// The cached team member count expires LocalTMCacheTTL hours after
					// TeamMemberCountCreated, compared in UTC. An expired entry reads as no cache
					// at all.
					if (localLicenseCache.TeamMemberCountCreated.AddHours((double)inMC.LocalTMCacheTTL) < DateTime.UtcNow)
					{
						return null;
					}
					return localLicenseCache;
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		public static void SetTeamMemberCountLocalCache(ManagedConnection inMC, int inTMCount)
		{
			// When local caching is off for the connection, nothing is written and callers always
			// go to Graph.
			if (!inMC.EnableLocalTMCache)
			{
				return;
			}
			try
			{
				// An existing unexpired entry is updated in place rather than replaced. Anything
				// Load restored on it, such as TeamMemberCountCreated, is carried into the save.
				LocalLicenseCache localLicenseCache = GetTeamMemberCountLocalCache(inMC);
				if (localLicenseCache == null)
				{
					localLicenseCache = new LocalLicenseCache();
				}
				localLicenseCache.TeamMemberCount = inTMCount;
				Settings.SimpleSettings.Upsert(inMC.Product, LTMCSettingsKey, inMC, localLicenseCache.Save());
			}
			catch (Exception)
			{
			}
		}

		public static void ClearTeamMemberCountLocalCache(ManagedConnection inMC)
		{
			if (!inMC.EnableLocalTMCache)
			{
				return;
			}
			try
			{
				// Writing an empty string is what GetTeamMemberCountLocalCache reads as "no
				// cache".
				Settings.SimpleSettings.Upsert(inMC.Product, LTMCSettingsKey, inMC, string.Empty);
			}
			catch (Exception)
			{
			}
		}

		private static Tuple<int, List<User>> GetCrmFullAppModuleLicensesEx(ManagedConnection inCrmConnection, out int graphUserCount, RetrieveLicenseInfoResponse licenseInfo, IEnumerable<User> adUsers)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = (inCrmConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282863724), (string)null));
			}
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282864014));
			}
			List<User> allGraphUsers;
			int lastKnownCount;
			string text = null;
			lastKnownCount = 0;
			graphUserCount = 0;
			IGraphApi graphApi;
			bool graphEnabled = false;
			allGraphUsers = null;
			if (!(inCrmConnection?.UseMsGraphCache == true))
			{
				try
				{
					text = inCrmConnection?.InitParameters?.GraphTenantId;
					if (string.IsNullOrEmpty(text) && inCrmConnection != null)
					{
						text = Titan.Settings.SimpleSettings.GetGraphTenantIdFromCRM(inCrmConnection, 15);
					}
				}
				catch
				{
				}
				graphEnabled = !string.IsNullOrEmpty(text);
			}
			else
			{
				graphEnabled = inCrmConnection.MsGraphCache.Enabled;
			}
			if (graphEnabled)
			{
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282853851));
				}
				try
				{
					graphApi = null;
					if (inCrmConnection.UseMsGraphCache && inCrmConnection.MsGraphCache.Enabled)
					{
						graphApi = inCrmConnection.MsGraphCache;
						inCrmConnection.MsGraphCache.SetAlternativeDebugger(debugger);
					}
					else
					{
						graphApi = new MsGraphAPI(new Guid(text), null, inCrmConnection.localDebugger, false, MsGraphAPI.Scope.Licensing);
					}
					// A valid cached team member count replaces the Graph call. allGraphUsers then
					// stays null, and callers fall back to Item1 for the site count.
					LocalLicenseCache teamMemberCountCache = GetTeamMemberCountLocalCache(inCrmConnection);
					if (teamMemberCountCache != null)
					{
						if (debugger != null)
						{
							debugger.Information(dx.ars(-1282853858) + teamMemberCountCache.TeamMemberCount + dx.ars(-1282853690) + teamMemberCountCache.TeamMemberCountCreated);
						}
						lastKnownCount = teamMemberCountCache.TeamMemberCount;
					}
					else
					{
						allGraphUsers = (graphApi != null) ? graphApi.GetTeamMembersInCrm(inCrmConnection, false, adUsers) : null;
						if (debugger != null)
						{
							debugger.Information(string.Format(dx.ars(-1282864080), allGraphUsers.Where((User user) => user.AccountEnabled).Count()) + string.Format(dx.ars(-1282864107), allGraphUsers.Where((User user) => !user.AccountEnabled).Count()) + string.Format(dx.ars(-1282863899), allGraphUsers.Where((User user) => user.IsGuest).Count()) + string.Format(dx.ars(-1282863935), allGraphUsers.Where((User user) => user.UserIsReadOnlyUsers).Count()) + string.Format(dx.ars(-1282863910), allGraphUsers.Where((User user) => user.UserIsLicensed).Count()));
						}
						// A null user list counts as zero team members, and that zero is cached
						// like any other count.
						lastKnownCount = (allGraphUsers != null) ? allGraphUsers.Where((User user) => user.UserIsReadOnlyUsers).Count() : 0;
						SetTeamMemberCountLocalCache(inCrmConnection, lastKnownCount);
					}
					// graphUserCount stays 0 when Graph is disabled. Callers use a value above
					// zero to override the read-only licence count.
					graphUserCount = lastKnownCount;
				}
				catch (Exception ex2)
				{
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282864277) + ex2.Message);
					}
					throw;
				}
			}
			if (inCrmConnection.CountUsersWithSecurityRolesOnly)
			{
				List<string> crmUsers = GetCrmFullUserCountCached(inCrmConnection, 0, null).Item1;
				if (crmUsers.Count > lastKnownCount)
				{
					// Users found by the role query are reduced by the team member count.
					// Subtraction only happens when it stays positive. For example, 50 CRM users
					// and 12 team members give 38, while 10 CRM users and 12 team members give 10,
					// not -2.
					return new Tuple<int, List<User>>(crmUsers.Count - lastKnownCount, allGraphUsers);
				}
				return new Tuple<int, List<User>>(crmUsers.Count, allGraphUsers);
			}
			// A response passed in by the caller is used as is. Only a missing one triggers a
			// RetrieveLicenseInfo round trip with access mode 0.
			if (licenseInfo == null)
			{
				RetrieveLicenseInfoRequest request = new RetrieveLicenseInfoRequest();
				request.AccessMode = 0;
				licenseInfo = (RetrieveLicenseInfoResponse)inCrmConnection.CrmCommunicator.Execute(request);
			}
			// Without role-only counting, granted licences minus team members is returned
			// unchecked. For example, 25 granted and 30 team members gives -5.
			return new Tuple<int, List<User>>(licenseInfo.GrantedLicenseCount - lastKnownCount, allGraphUsers);
		}

		private static string getproductbystring(Settings.eProduct _IndProd)
		{
			// The indexer throws for a product missing from ProductLicenseNames.
			return Settings.SettingsEntity.ProductLicenseNames[_IndProd].ToString();
		}

		private static List<string> GetRequiredLicensesLocaly()
		{
			List<string> outputsTMCategory = new List<string>();
			try
			{
				string text = Path.Combine(DPRegistryController.ApplicationInstallationPath, dx.ars(-1282863953));
				if (File.Exists(text))
				{
					XmlDocument buffer = new XmlDocument();
					// The XmlResolver is cleared so the local file cannot pull in external
					// entities.
					buffer.XmlResolver = null;
					buffer.Load(text);
					XmlNode xmlNode = XmlHelper.FindNode(dx.ars(-1282863939), buffer.ChildNodes);
					if (xmlNode != null)
					{
						foreach (XmlNode item in xmlNode.ChildNodes)
						{
							// Entries are lowercased and duplicates skipped, so "A" and "a" count
							// once.
							if (!outputsTMCategory.Contains(item.InnerText.ToLower()))
							{
								outputsTMCategory.Add(item.InnerText.ToLower());
							}
						}
					}
				}
			}
			catch
			{
			}
			return outputsTMCategory;
		}

		/// <summary>
		/// Same as the product overload but reads the shared registry root and logs through the
		/// given debugger.
		/// </summary>
		private static DateTime GetApplicationInstallDate(IDebugger debugger)
		{
			string text = DPRegistryController.ApplicationRegistryRoot;
			Microsoft.Win32.RegistryKey registryKey = null;
			registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(text);
			string text2 = null;
			if (registryKey != null)
			{
				text2 = registryKey.GetValue(dx.ars(-1282483708), string.Empty).ToString();
			}
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282851457) + text2);
			}
			try
			{
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282851498));
				}
				if (System.IO.Directory.Exists(text2))
				{
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282851534));
					}
					return System.IO.Directory.GetCreationTime(text2);
				}
			}
			catch (Exception ex)
			{
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282851560) + ex.Message);
				}
			}
			if (debugger != null)
			{
				debugger.Information(dx.ars(-1282851336));
			}
			return DateTime.MinValue;
		}

		private static bool CheckCrmUserReadOnlyState(Guid inUserId, ManagedConnection inCrmConnection)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = (inCrmConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282863991), (string)null));
			}
			string tenantId = null;
			bool graphEnabled = false;
			// Graph is enabled by a tenant id when the Graph cache is not in use, and by the
			// cache's own flag when it is.
			if (!(inCrmConnection?.UseMsGraphCache == true))
			{
				try
				{
					tenantId = inCrmConnection?.InitParameters?.GraphTenantId;
					if (string.IsNullOrEmpty(tenantId) && inCrmConnection != null)
					{
						tenantId = Titan.Settings.SimpleSettings.GetGraphTenantIdFromCRM(inCrmConnection, 15);
					}
				}
				catch
				{
				}
				graphEnabled = !string.IsNullOrEmpty(tenantId);
			}
			else
			{
				graphEnabled = inCrmConnection.MsGraphCache.Enabled;
			}
			if (graphEnabled)
			{
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282853851));
				}
				try
				{
					IGraphApi graphApi = null;
					if (inCrmConnection.UseMsGraphCache && inCrmConnection.MsGraphCache.Enabled)
					{
						graphApi = inCrmConnection.MsGraphCache;
						inCrmConnection.MsGraphCache.SetAlternativeDebugger(debugger);
					}
					else
					{
						graphApi = new MsGraphAPI(new Guid(tenantId), null, inCrmConnection.localDebugger, false, MsGraphAPI.Scope.Licensing);
					}
					// The user's domain column is read from CRM and looked up in Graph. A Graph or
					// CRM failure is logged and rethrown.
					Entity entity = inCrmConnection.CrmCommunicator.Retrieve(dx.ars(-1282568251), inUserId, new ColumnSet(dx.ars(-1282568586)));
					bool result = graphApi.UserIsReadOnlyUsers(entity.GetAttributeValue<string>(dx.ars(-1282568586)));
					return result;
				}
				catch (Exception ex)
				{
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282864277) + ex.Message);
					}
					throw;
				}
			}
			string value = inUserId.ToString();
			StringBuilder stringBuilder = new StringBuilder(string.Empty, 1024);
			stringBuilder.Append(dx.ars(-1282700891));
			stringBuilder.Append(dx.ars(-1282864860));
			stringBuilder.Append(dx.ars(-1282864885));
			stringBuilder.Append(dx.ars(-1282866325));
			stringBuilder.Append(dx.ars(-1282864650));
			stringBuilder.Append(dx.ars(-1282864928));
			stringBuilder.Append(dx.ars(-1282866350));
			stringBuilder.Append(dx.ars(-1282866412) + value + dx.ars(-1282858567));
			stringBuilder.Append(dx.ars(-1282865021));
			stringBuilder.Append(dx.ars(-1282863332));
			stringBuilder.Append(dx.ars(-1282863388));
			stringBuilder.Append(dx.ars(-1282701112));
			try
			{
				string fetchXml = stringBuilder.ToString();
				string xmlData = inCrmConnection.CrmCommunicator.Fetch(fetchXml, false, null);
				// Any response other than the one fixed string counts as read-only. A failed fetch
				// also returns true.
				return xmlData != dx.ars(-1282866216);
			}
			catch (Exception)
			{
			}
			return true;
		}

		public static string SecureString(string source)
		{
			string source2 = source;
			return jw.bjy(source2);
		}

		public static string SecureString7DD(string source)
		{
			string source2 = source;
			return jw.bjz(source2);
		}

		public static string SecureString7DF(string source)
		{
			string source2 = source;
			return jw.bka(source2);
		}

		public static LicenseRequiredInformation CreateLicenseRequiredInformation(Settings.eProduct inProduct, global::System.Reflection.Assembly parentAssembly, ManagedConnection inParsedConnection)
		{
			LicenseRequiredInformation result = CreateLicenseRequiredInformation(inProduct, parentAssembly, inParsedConnection, null);
			return result;
		}

		public static LicenseRequiredInformation CreateLicenseRequiredInformation(Settings.eProduct inProduct, global::System.Reflection.Assembly parentAssembly, ManagedConnection inParsedConnection, string licenseKey)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = (inParsedConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282866244), (string)null));
			}
			LicenseRequiredInformation licenseRequiredInformation = new LicenseRequiredInformation();
			JSONLicensingRules.OnDefaultJsonUnavailable += delegate
			{
				licenseRequiredInformation.JsonLicenseMessage += dx.ars(-1282852064);
			};
			inParsedConnection.ResetCrmLicenseInfo();
			inParsedConnection.EnableUserCountCache = true;
			FetchAll.FetchXML_FetchAllRecords = true;
			try
			{
				// Unlike the LM variant, the sink is attached before the tenant lookup, so Graph
				// messages from that lookup are captured too.
				AttachGraphMessageSink(inParsedConnection, licenseRequiredInformation);
				string text = null;
				if (inParsedConnection == null || !inParsedConnection.UseMsGraphCache)
				{
					try
					{
						text = inParsedConnection?.InitParameters?.GraphTenantId;
						if (string.IsNullOrEmpty(text) && inParsedConnection != null)
						{
							text = Titan.Settings.SimpleSettings.GetGraphTenantIdFromCRM(inParsedConnection, 15);
						}
					}
					catch
					{
					}
				}
				else
				{
					Guid graphTenantId = inParsedConnection.MsGraphCache.GraphTenantId;
					text = graphTenantId.ToString();
				}
				try
				{
					licenseRequiredInformation.SubscriptionNumber = false;
					int? subscriptionNumberNullable = Titan.Settings.SimpleSettings.GetSubscriptionNumberNullable(inParsedConnection, inProduct, 15);
					string value;
					if (!subscriptionNumberNullable.HasValue)
					{
						value = null;
					}
					else
					{
						int valueOrDefault = subscriptionNumberNullable.GetValueOrDefault();
						value = valueOrDefault.ToString();
					}
					licenseRequiredInformation.SubscriptionNumber = (value != null);
				}
				catch
				{
				}
				if (!string.IsNullOrEmpty(text))
				{
					licenseRequiredInformation.LicenseSource = LicenseRequiredInformation.eLicenseSource.Azure;
				}
				licenseRequiredInformation.UserDeviceName = GetDeviceName();
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282851426) + licenseRequiredInformation.UserDeviceName);
				}
				licenseRequiredInformation.ApplicationBuildTS = GetParentAssemblyTimestamp(parentAssembly, debugger);
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282851752) + licenseRequiredInformation.ApplicationBuildTS);
				}
				Settings.SettingsEntity settings = null;
				Settings.eProduct product = inParsedConnection.Product;
				// The product is switched only if it differs, and restored by the same test at the
				// end.
				if (inParsedConnection.Product != inProduct)
				{
					inParsedConnection.Product = inProduct;
				}
				licenseRequiredInformation.AllowedDeviceList = GetPerDeviceLicensingList(inParsedConnection, out settings, null);
				licenseRequiredInformation.RequiredPerDeviceLicences = licenseRequiredInformation.AllowedDeviceList.Count;
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282851810) + licenseRequiredInformation.RequiredPerDeviceLicences);
				}
				string perUserLicensingField = GetPerUserLicensingField(inParsedConnection, settings);
				licenseRequiredInformation.PerUserLicenseFieldSchemaName = perUserLicensingField;
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282851673) + perUserLicensingField);
				}
				licenseRequiredInformation.CurrentUserHasPerUserAccess = false;
				licenseRequiredInformation.RequiredPerUserLicences = 0;
				licenseRequiredInformation.CrmVersion = inParsedConnection.CrmVersion;
				if (!string.IsNullOrEmpty(perUserLicensingField) && perUserLicensingField.ToLower() != dx.ars(-1282771044) && inParsedConnection.Product != Settings.eProduct.AttachmentExtractor)
				{
					licenseRequiredInformation.CurrentUserHasPerUserAccess = CheckUserHasAccessFlagInternal(perUserLicensingField, inParsedConnection, null);
					licenseRequiredInformation.RequiredPerUserLicences = GetCrmAllRequiredPerUserLicences(perUserLicensingField, inParsedConnection);
				}
				bool fetchByDomainId = false;
				IEnumerable<User> activeDirectoryUsers2 = new List<User>();
				if (inParsedConnection.Product != Settings.eProduct.AttachmentExtractor)
				{
					if (!string.IsNullOrEmpty(perUserLicensingField))
					{
						licenseRequiredInformation.RequiredNumberOfPerUserReadOnlyLicences = GetCrmFullRequiredPerUserReadOnlyLicences(perUserLicensingField, inParsedConnection);
					}
					try
					{
						if (string.IsNullOrEmpty(perUserLicensingField))
						{
							licenseRequiredInformation.RequiredNumberOfReadOnlyLicences = GetCrmFullRequiredLicences(null, inParsedConnection, out fetchByDomainId, out activeDirectoryUsers2);
						}
					}
					catch (Exception ex)
					{
						licenseRequiredInformation.IsInvalid = true;
						JSONGraphError jSONGraphError = (JSONGraphError)ex.Message;
						string value2 = null;
						if (jSONGraphError != null)
						{
							value2 = jSONGraphError.error.message;
						}
						else
						{
							value2 = ex.Message;
						}
						if ((licenseRequiredInformation.Message ?? string.Empty).IndexOf(value2, StringComparison.OrdinalIgnoreCase) < 0)
						{
							LicenseRequiredInformation licenseRequiredInformation2 = licenseRequiredInformation;
							licenseRequiredInformation2.Message = licenseRequiredInformation2.Message + dx.ars(-1282631871) + value2;
						}
					}
				}
				int inGraphUserCateog = 0;
				try
				{
					// An empty user list is passed on as null rather than as an empty sequence.
					if (activeDirectoryUsers2 == null || activeDirectoryUsers2.Count() == 0)
					{
						activeDirectoryUsers2 = null;
					}
					Tuple<int, List<User>> requiredLicenceCountEx = GetCrmFullAppModuleLicensesEx(inParsedConnection, out inGraphUserCateog, null, activeDirectoryUsers2);
					licenseRequiredInformation.RequiredPerSiteLicences = (requiredLicenceCountEx.Item2?.Count((User user) => string.IsNullOrWhiteSpace(user.DomainName))).GetValueOrDefault(requiredLicenceCountEx.Item1);
					// A Graph team member count overrides the earlier read-only figure. If the
					// earlier figure came from Graph by domain and this count is zero, it is reset
					// to zero.
					if (inGraphUserCateog > 0)
					{
						licenseRequiredInformation.RequiredNumberOfReadOnlyLicences = inGraphUserCateog;
					}
					else if (fetchByDomainId)
					{
						licenseRequiredInformation.RequiredNumberOfReadOnlyLicences = 0;
					}
				}
				catch (Exception ex2)
				{
					licenseRequiredInformation.IsInvalid = true;
					JSONGraphError jSONGraphError2 = (JSONGraphError)ex2.Message;
					string value3 = null;
					if (jSONGraphError2 != null)
					{
						value3 = jSONGraphError2.error.message;
					}
					else
					{
						value3 = ex2.Message;
					}
					if ((licenseRequiredInformation.Message ?? string.Empty).IndexOf(value3, StringComparison.OrdinalIgnoreCase) < 0)
					{
						LicenseRequiredInformation licenseRequiredInformation3 = licenseRequiredInformation;
						licenseRequiredInformation3.Message = licenseRequiredInformation3.Message + dx.ars(-1282631871) + value3;
					}
				}
				licenseRequiredInformation.RequiredLicensedBU = inParsedConnection.InitParameters.OrganisationName;
				licenseRequiredInformation.RequiredOrganizationID = inParsedConnection.InitParameters.OrganizationID.ToString();
				licenseRequiredInformation.RequiredLicensedBUFriendlyName = inParsedConnection.InitParameters.OrganisationFriendlyName;
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282854042) + licenseRequiredInformation.RequiredLicensedBU);
				}
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282854108) + licenseRequiredInformation.RequiredOrganizationID);
				}
				try
				{
					if (string.IsNullOrEmpty(licenseKey))
					{
						licenseRequiredInformation.LicenseKey = GetLicenseInformation(inParsedConnection, inProduct, settings);
					}
					else
					{
						licenseRequiredInformation.LicenseKey = licenseKey;
					}
				}
				catch
				{
				}
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282853906) + (string.IsNullOrEmpty(licenseRequiredInformation.LicenseKey) ? string.Empty : new string('*', licenseRequiredInformation.LicenseKey.Length)));
				}
				licenseRequiredInformation.ProductName = getproductbystring(inProduct);
				licenseRequiredInformation.AllowedADBasedUsers = GetRequiredLicensesLocaly();
				licenseRequiredInformation.RequiredADBasedLicences = licenseRequiredInformation.AllowedADBasedUsers.Count;
				if (HttpContext.Current != null)
				{
					licenseRequiredInformation.ADBasedUserIdentity = HttpContext.Current.User.Identity.Name;
				}
				if (inProduct != Settings.eProduct.AutoMerge)
				{
					licenseRequiredInformation.ApplicationDirectoryTS = GetApplicationInstallDate(debugger);
				}
				else
				{
					licenseRequiredInformation.ApplicationDirectoryTS = Titan.Settings.SimpleSettings.Retrieve(inProduct, inParsedConnection).CreationTime;
				}
				try
				{
					licenseRequiredInformation.CurrentUserReadOnlyState = CheckCrmUserReadOnlyState(inParsedConnection.CrmCommunicator.GetCurrentCrmUser().UserId, inParsedConnection);
				}
				catch (Exception ex3)
				{
					licenseRequiredInformation.IsInvalid = true;
					JSONGraphError jSONGraphError3 = (JSONGraphError)ex3.Message;
					string value4 = null;
					if (jSONGraphError3 != null)
					{
						value4 = jSONGraphError3.error.message;
					}
					else
					{
						value4 = ex3.Message;
					}
					if ((licenseRequiredInformation.Message ?? string.Empty).IndexOf(value4, StringComparison.OrdinalIgnoreCase) < 0)
					{
						LicenseRequiredInformation licenseRequiredInformation4 = licenseRequiredInformation;
						licenseRequiredInformation4.Message = licenseRequiredInformation4.Message + dx.ars(-1282631871) + value4;
					}
				}
				licenseRequiredInformation.CrmIsOffline = InitParameters.IsCrmOffline;
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282853980) + licenseRequiredInformation.CrmIsOffline.ToString());
				}
				if (inParsedConnection.Product != product)
				{
					inParsedConnection.Product = product;
				}
			}
			catch (Exception ex4)
			{
				Trace.Write(dx.ars(-1282854304) + ex4.Message + Environment.NewLine + ex4.StackTrace);
				licenseRequiredInformation.Message = ex4.Message;
			}
			finally
			{
				inParsedConnection.EnableUserCountCache = false;
				FetchAll.FetchXML_FetchAllRecords = false;
				DetachGraphMessageSink(inParsedConnection);
			}
			return licenseRequiredInformation;
		}

		public static bool? CheckIfLicenseIsPerUser(string licenseKey)
		{
			bool? result;
			try
			{
				// Any failure to read the key, including a null key, yields null, meaning the type
				// is unknown.
				bool? num2 = jw.bkd(licenseKey).ToLower().Contains(dx.ars(-1282866585));
				result = num2;
			}
			catch
			{
				result = null;
			}
			return result;
		}

		private static void AttachGraphMessageSink(ManagedConnection inParsedConnection, LicenseRequiredInformation licenseRequiredInformation)
		{
			try
			{
				// Graph messages are appended to the result only while the sink is attached. It is
				// detached in each caller's finally.
				if (inParsedConnection?.UseMsGraphCache == true)
				{
					inParsedConnection.MsGraphCache.GraphMessageSink = delegate (string message)
					{
						licenseRequiredInformation.GraphMessage += message;
					};
				}
			}
			catch
			{
			}
		}

		private static void DetachGraphMessageSink(ManagedConnection inParsedConnection)
		{
			try
			{
				if (inParsedConnection != null && inParsedConnection.UseMsGraphCache)
				{
					inParsedConnection.MsGraphCache.GraphMessageSink = null;
				}
			}
			catch
			{
			}
		}

		public static LicenseRequiredInformation CreateLicenseRequiredInformationForPlugin(Settings.eProduct inProduct, string inVersionNumber, ManagedConnection inParsedConnection, string inPerUserLicensingField = null, string inLicenseKey = null, string inUser = null)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = (inParsedConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282866575), (string)null));
			}
			LicenseRequiredInformation licenseRequiredInformation = new LicenseRequiredInformation();
			JSONLicensingRules.OnDefaultJsonUnavailable += delegate
			{
				licenseRequiredInformation.JsonLicenseMessage += dx.ars(-1282852064);
			};
			inParsedConnection.ResetCrmLicenseInfo();
			inParsedConnection.EnableUserCountCache = true;
			FetchAll.FetchXML_FetchAllRecords = true;
			AttachGraphMessageSink(inParsedConnection, licenseRequiredInformation);
			try
			{
				string text = null;
				if (inParsedConnection == null || !inParsedConnection.UseMsGraphCache)
				{
					try
					{
						text = inParsedConnection?.InitParameters?.GraphTenantId;
						if (string.IsNullOrEmpty(text) && inParsedConnection != null)
						{
							text = Titan.Settings.SimpleSettings.GetGraphTenantIdFromCRM(inParsedConnection, 15);
						}
					}
					catch
					{
					}
				}
				else
				{
					Guid graphTenantId = inParsedConnection.MsGraphCache.GraphTenantId;
					text = graphTenantId.ToString();
				}
				if (!string.IsNullOrEmpty(text))
				{
					licenseRequiredInformation.LicenseSource = LicenseRequiredInformation.eLicenseSource.Azure;
				}
				try
				{
					// The version number is transformed before being parsed as a Version. A
					// failure here aborts the whole method, unlike the other steps.
					inVersionNumber = jw.bkb(inVersionNumber);
				}
				catch (Exception)
				{
					throw;
				}
				try
				{
					licenseRequiredInformation.UserDeviceName = string.Empty;
					try
					{
						licenseRequiredInformation.ApplicationBuildTS = GetParentVersionTimestamp(inVersionNumber, debugger);
					}
					catch (Exception ex)
					{
						licenseRequiredInformation.Message += ex.Message;
					}
					licenseRequiredInformation.AllowedDeviceList = new List<string>();
					licenseRequiredInformation.RequiredPerDeviceLicences = licenseRequiredInformation.AllowedDeviceList.Count;
					string text2 = null;
					// A null field means look it up in settings, while an empty string means
					// explicitly no per-user field.
					if (inPerUserLicensingField == null)
					{
						text2 = GetPerUserLicensingField(inParsedConnection, inParsedConnection.SettingsCache);
					}
					else if (inPerUserLicensingField != string.Empty)
					{
						text2 = inPerUserLicensingField;
					}
					licenseRequiredInformation.SubscriptionNumber = false;
					try
					{
						licenseRequiredInformation.SubscriptionNumber = Titan.Settings.SimpleSettings.GetSubscriptionNumberNullable(inParsedConnection, inProduct, 15).HasValue;
					}
					catch
					{
					}
					licenseRequiredInformation.CurrentUserHasPerUserAccess = false;
					licenseRequiredInformation.RequiredPerUserLicences = 0;
					if (!string.IsNullOrEmpty(text2))
					{
						if (text2.ToLower() != dx.ars(-1282771044))
						{
							if (string.IsNullOrEmpty(inUser))
							{
								licenseRequiredInformation.CurrentUserHasPerUserAccess = CheckUserHasAccessFlagInternal(text2, inParsedConnection, null);
							}
							else
							{
								licenseRequiredInformation.CurrentUserHasPerUserAccess = CheckUserHasAccessFlagInternal(text2, inParsedConnection, inUser);
							}
							licenseRequiredInformation.RequiredPerUserLicences = GetCrmAllRequiredPerUserLicences(text2, inParsedConnection);
						}
						licenseRequiredInformation.RequiredNumberOfPerUserReadOnlyLicences = GetCrmFullRequiredPerUserReadOnlyLicences(text2, inParsedConnection);
					}
					bool fetchByDomainId = false;
					IEnumerable<User> activeDirectoryUsers = new List<User>();
					try
					{
						licenseRequiredInformation.RequiredNumberOfReadOnlyLicences = GetCrmFullRequiredLicences(null, inParsedConnection, out fetchByDomainId, out activeDirectoryUsers);
					}
					catch (Exception ex2)
					{
						licenseRequiredInformation.IsInvalid = true;
						JSONGraphError jSONGraphError = (JSONGraphError)ex2.Message;
						string value = null;
						if (jSONGraphError != null)
						{
							value = jSONGraphError.error.message;
						}
						else
						{
							value = ex2.Message;
						}
						if ((licenseRequiredInformation.Message ?? string.Empty).IndexOf(value, StringComparison.OrdinalIgnoreCase) < 0)
						{
							LicenseRequiredInformation licenseRequiredInformation2 = licenseRequiredInformation;
							licenseRequiredInformation2.Message = licenseRequiredInformation2.Message + dx.ars(-1282631871) + value;
						}
					}
					int inGraphUserCateog = 0;
					try
					{
						if (activeDirectoryUsers == null || activeDirectoryUsers.Count() == 0)
						{
							activeDirectoryUsers = null;
						}
						Tuple<int, List<User>> requiredLicenceCountEx = GetCrmFullAppModuleLicensesEx(inParsedConnection, out inGraphUserCateog, null, activeDirectoryUsers);
						licenseRequiredInformation.RequiredPerSiteLicences = (requiredLicenceCountEx.Item2?.Count((User user) => string.IsNullOrWhiteSpace(user.DomainName))).GetValueOrDefault(requiredLicenceCountEx.Item1);
						if (inGraphUserCateog > 0)
						{
							licenseRequiredInformation.RequiredNumberOfReadOnlyLicences = inGraphUserCateog;
						}
						else if (fetchByDomainId)
						{
							licenseRequiredInformation.RequiredNumberOfReadOnlyLicences = 0;
						}
					}
					catch (Exception ex3)
					{
						licenseRequiredInformation.IsInvalid = true;
						JSONGraphError jSONGraphError2 = (JSONGraphError)ex3.Message;
						string value2 = null;
						if (jSONGraphError2 != null)
						{
							value2 = jSONGraphError2.error.message;
						}
						else
						{
							value2 = ex3.Message;
						}
						if ((licenseRequiredInformation.Message ?? string.Empty).IndexOf(value2, StringComparison.OrdinalIgnoreCase) < 0)
						{
							LicenseRequiredInformation licenseRequiredInformation3 = licenseRequiredInformation;
							licenseRequiredInformation3.Message = licenseRequiredInformation3.Message + dx.ars(-1282631871) + value2;
						}
					}
					licenseRequiredInformation.RequiredLicensedBU = inParsedConnection.InitParameters.OrganisationName;
					licenseRequiredInformation.RequiredOrganizationID = inParsedConnection.InitParameters.OrganizationID.ToString();
					licenseRequiredInformation.RequiredLicensedBUFriendlyName = inParsedConnection.InitParameters.OrganisationFriendlyName;
					// Only a null key triggers a settings lookup. An empty key is kept as given.
					if (inLicenseKey == null)
					{
						licenseRequiredInformation.LicenseKey = GetLicenseInformation(inParsedConnection, inProduct, null);
					}
					else
					{
						licenseRequiredInformation.LicenseKey = inLicenseKey;
					}
					licenseRequiredInformation.IsPerUserLicense = CheckIfLicenseIsPerUser(licenseRequiredInformation.LicenseKey);
					licenseRequiredInformation.ProductName = getproductbystring(inProduct);
					licenseRequiredInformation.AllowedADBasedUsers = new List<string>();
					licenseRequiredInformation.RequiredADBasedLicences = licenseRequiredInformation.AllowedADBasedUsers.Count;
					licenseRequiredInformation.ApplicationDirectoryTS = Settings.SettingsEntity.RetrieveSettingsEntityTimeStamp(inProduct, Settings.eProductType.server, inParsedConnection);
					licenseRequiredInformation.CrmVersion = inParsedConnection.CrmVersion;
					try
					{
						licenseRequiredInformation.CurrentUserReadOnlyState = CheckCrmUserReadOnlyState(inParsedConnection.CrmCommunicator.GetCurrentCrmUser().UserId, inParsedConnection);
					}
					catch (Exception ex4)
					{
						licenseRequiredInformation.IsInvalid = true;
						JSONGraphError jSONGraphError3 = (JSONGraphError)ex4.Message;
						string value3 = null;
						if (jSONGraphError3 != null)
						{
							value3 = jSONGraphError3.error.message;
						}
						else
						{
							value3 = ex4.Message;
						}
						if ((licenseRequiredInformation.Message ?? string.Empty).IndexOf(value3, StringComparison.OrdinalIgnoreCase) < 0)
						{
							LicenseRequiredInformation licenseRequiredInformation4 = licenseRequiredInformation;
							licenseRequiredInformation4.Message = licenseRequiredInformation4.Message + dx.ars(-1282631871) + value3;
						}
					}
					licenseRequiredInformation.CrmIsOffline = InitParameters.IsCrmOffline;
				}
				catch
				{
				}
				// Appended messages start with the separator. When the message begins with it, the
				// first two characters are cut so the text does not start with a separator.
				if ((licenseRequiredInformation.Message ?? string.Empty).StartsWith(dx.ars(-1282631871)))
				{
					licenseRequiredInformation.Message = licenseRequiredInformation.Message.Substring(2);
				}
				return licenseRequiredInformation;
			}
			finally
			{
				FetchAll.FetchXML_FetchAllRecords = false;
				inParsedConnection.EnableUserCountCache = false;
				DetachGraphMessageSink(inParsedConnection);
			}
		}

		public static Dictionary<Guid, string> AppModulePrivilegesPlugin(IDebugger debug)
		{
			if (debug != null)
			{
				debug.Information(dx.ars(-1282866655));
			}
			Dictionary<Guid, string> dictionary = new Dictionary<Guid, string>();
			try
			{
				if (debug != null)
				{
					debug.Information(dx.ars(-1282866680) + DPRegistryController.ApplicationRegistryRoot + dx.ars(-1282700038) + _RoleFilter);
				}
				// A missing registry key, an empty value or any read failure all fall back to the
				// static default privileges.
				Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(DPRegistryController.ApplicationRegistryRoot, writable: false);
				if (registryKey == null)
				{
					// The static dictionary is returned itself, so a caller that changes the
					// result changes the defaults for every later call.
					dictionary = _AppModulePrivileges;
				}
				else
				{
					string text = registryKey.GetValue(_RoleFilter, string.Empty).ToString();
					if (debug != null)
					{
						debug.Information(_RoleFilter + dx.ars(-1282655965) + text);
					}
					if (!string.IsNullOrEmpty(text))
					{
						string[] array = text.Split(new char[1]
						{
							';'
						}, StringSplitOptions.RemoveEmptyEntries);
						if (debug != null)
						{
							debug.Information(dx.ars(-1282866462) + array.Length + dx.ars(-1282866451));
						}
						int num = 0;
						string[] array2 = array;
						for (int i = 0; i < array2.Length; i = checked(i + 1))
						{
							string text2 = array2[i];
							try
							{
								Guid empty = Guid.Empty;
								string text3 = dx.ars(-1282596081);
								// IndexOf > 0 means a pipe at position 0 is not treated as a
								// separator. That entry goes to Guid.Parse whole and is logged and
								// skipped.
								if (text2.IndexOf('|') > 0)
								{
									string[] array3 = text2.Split(new char[1]
									{
										'|'
									}, StringSplitOptions.RemoveEmptyEntries);
									empty = Guid.Parse(array3[0]);
									// A part with a pipe is "guid|name". A missing name, as in
									// "guid|", falls back to the fixed prefix plus a running
									// number.
									text3 = ((array3.Length >= 2) ? array3[1] : (text3 + checked(num++)));
								}
								else
								{
									empty = Guid.Parse(text2);
									text3 += num;
									num = checked(num + 1);
								}
								if (debug != null)
								{
									debug.Information(dx.ars(-1282866436) + empty + dx.ars(-1282649187) + text3);
								}
								// Each entry is added on its own. A bad Guid or a repeated Guid
								// throws, is logged and skips only that entry.
								dictionary.Add(empty, text3);
							}
							catch (Exception ex)
							{
								if (debug != null)
								{
									debug.Error(dx.ars(-1282866482) + text2, ex);
								}
							}
						}
						// If every registry entry failed, the built-in defaults are used, so the
						// result is never an empty set from bad configuration.
						if (dictionary == null || dictionary.Count == 0)
						{
							if (debug != null)
							{
								debug.Information(dx.ars(-1282866519));
							}
							dictionary = _AppModulePrivileges;
						}
					}
					else
					{
						dictionary = _AppModulePrivileges;
					}
				}
			}
			catch (Exception ex2)
			{
				if (debug != null)
				{
					debug.Error(dx.ars(-1282866843), ex2);
				}
				dictionary = _AppModulePrivileges;
			}
			if (debug != null)
			{
				string[] keys = dictionary?.Keys.Select((Guid key) => key.ToString()).ToArray() ?? new string[] { string.Empty };
				debug.Information(dx.ars(-1282866859) + string.Join(dx.ars(-1282463435), keys));
			}
			return dictionary;
		}

		public static List<Guid> GetAppendAppModuleRoles(ManagedConnection inCrmConnection, out JSONLicensingRules.eSource outJsonSource, Dictionary<Guid, string> outRelevantRoles = null, Dictionary<Guid, string> outNotRelevantRoles = null)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = (inCrmConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282866902), (string)null));
			}
			outJsonSource = JSONLicensingRules.eSource.Static;
			Dictionary<Guid, string> inGuidPrivileges = AppModulePrivilegesPlugin(debugger);
			try
			{
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282866940));
				}
				JSONLicensingRules jSONLicensingRules = JSONLicensingRules.Rules(inCrmConnection?.InitParameters?.OrganisationName);
				string text = null;
				string text3 = dx.ars(-1282866716);
				string text2 = dx.ars(-1282866689);
				string text4 = string.Empty;
				// Exclusive counting takes privilege and role filters from the JSON rules and
				// records where they came from. Otherwise outJsonSource stays Static.
				if (inCrmConnection.CrmExclusiveUserCounting)
				{
					text = jSONLicensingRules.PrivilegeFilter;
					outJsonSource = jSONLicensingRules.Source;
					text3 = null;
					text2 = null;
					text4 = dx.ars(-1282866781);
				}
				else
				{
					text = dx.ars(-1282867104);
				}
				string inFetchXml = dx.ars(-1282865215) + text3 + dx.ars(-1282865245) + text2 + dx.ars(-1282865553) + text4 + dx.ars(-1282865621) + text + dx.ars(-1282865440);
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282865481));
				}
				XDocument xDocument = XDocument.Parse(inCrmConnection.CrmCommunicator.Fetch(inFetchXml, false, null));
				if (inCrmConnection.CrmExclusiveUserCounting)
				{
					List<Guid> list = (from x in xDocument.Element(dx.ars(-1282852073)).Elements(dx.ars(-1282705510))
									   select Guid.Parse(x.Element(dx.ars(-1282573534)).Value)).ToList();
					if (outRelevantRoles != null)
					{
						foreach (KeyValuePair<Guid, string> item in from x in xDocument.Element(dx.ars(-1282852073)).Elements(dx.ars(-1282705510))
																	select new KeyValuePair<Guid, string>(Guid.Parse(x.Element(dx.ars(-1282573534)).Value), x.Element(dx.ars(-1282860430)).Value))
						{
							// Add throws if a role id appears twice in the first result, which
							// also ends in the outer catch and null.
							outRelevantRoles.Add(item.Key, item.Value);
						}
					}
					string whitelistingCountingFilter = jSONLicensingRules.RoleFilter;
					inFetchXml = dx.ars(-1282865508) + text4 + dx.ars(-1282865621) + whitelistingCountingFilter + dx.ars(-1282865440);
					xDocument = XDocument.Parse(inCrmConnection.CrmCommunicator.Fetch(inFetchXml, false, null));
					List<Guid> list2 = (from x in xDocument.Element(dx.ars(-1282852073)).Elements(dx.ars(-1282705510))
										select Guid.Parse(x.Element(dx.ars(-1282573534)).Value)).ToList();
					// Roles matched by the role filter but not by the privilege filter are
					// returned. Whitelisted role Guids from the rules are then added without
					// duplicates.
					List<Guid> list3 = list2.Except(list).ToList();
					if (jSONLicensingRules.WhitelistRoles?.ByGuid?.Count > 0)
					{
						// Guid.Parse throws on a malformed whitelist entry. The outer catch then
						// makes the whole method return null.
						list3 = new List<Guid>(list3.Union(from x in jSONLicensingRules.WhitelistRoles.ByGuid
														   select Guid.Parse(x)));
					}
					if (outNotRelevantRoles != null)
					{
						foreach (KeyValuePair<Guid, string> item2 in from x in xDocument.Element(dx.ars(-1282852073)).Elements(dx.ars(-1282705510))
																	 where list3.Contains(Guid.Parse(x.Element(dx.ars(-1282573534)).Value))
																	 select new KeyValuePair<Guid, string>(Guid.Parse(x.Element(dx.ars(-1282573534)).Value), x.Element(dx.ars(-1282860430)).Value))
						{
							outNotRelevantRoles.Add(item2.Key, item2.Value);
						}
					}
					return list3;
				}
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282865680) + inGuidPrivileges.Count + dx.ars(-1282866451));
				}
				// A role is kept as a candidate only when the count column is no larger than the
				// number of app module privileges. A role with more privileges cannot be covered
				// by them.
				List<Guid> appModuleRoles = (from x in xDocument.Element(dx.ars(-1282852073)).Elements(dx.ars(-1282705510))
											 where int.Parse(x.Element(dx.ars(-1282852256)).Value) <= inGuidPrivileges.Count
											 select Guid.Parse(x.Element(dx.ars(-1282573534)).Value)).ToList();
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282865703) + appModuleRoles.Count + dx.ars(-1282865741) + string.Join(dx.ars(-1282463435), appModuleRoles.Select((Guid g) => g.ToString())));
				}
				if (appModuleRoles.Count > 0)
				{
					QueryExpression queryExpression = new QueryExpression(dx.ars(-1282573463));
					queryExpression.ColumnSet = new ColumnSet(dx.ars(-1282573534), dx.ars(-1282458947));
					LinkEntity rolePrivilegesLink = new LinkEntity(dx.ars(-1282573463), dx.ars(-1282573644), dx.ars(-1282573534), dx.ars(-1282573534), JoinOperator.Inner);
					rolePrivilegesLink.EntityAlias = dx.ars(-1282865731);
					rolePrivilegesLink.Columns = new ColumnSet(dx.ars(-1282596277));
					queryExpression.LinkEntities.Add(rolePrivilegesLink);
					queryExpression.Criteria.AddCondition(dx.ars(-1282573534), ConditionOperator.In, appModuleRoles.Select((Guid g) => (object)g).ToArray());
					LinkEntity privilegeLink = new LinkEntity(dx.ars(-1282573644), dx.ars(-1282596081), dx.ars(-1282596277), dx.ars(-1282596277), JoinOperator.Inner);
					privilegeLink.EntityAlias = dx.ars(-1282865780);
					privilegeLink.Columns = new ColumnSet(dx.ars(-1282596277));
					// These link conditions narrow which privileges are joined. A role with no
					// matching privileges gets no rows and so cannot appear in the result.
					privilegeLink.LinkCriteria.AddCondition(dx.ars(-1282596065), ConditionOperator.GreaterEqual, 2);
					privilegeLink.LinkCriteria.AddCondition(dx.ars(-1282458947), ConditionOperator.NotLike, dx.ars(-1282865768));
					rolePrivilegesLink.LinkEntities.Add(privilegeLink);
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282866066));
					}
					EntityCollection entityCollection = inCrmConnection.CrmCommunicator.RetrieveMultiple(queryExpression);
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282866093) + string.Join(dx.ars(-1282463435), entityCollection.Entities.Select((Entity x) => x.GetAttributeValue<string>(dx.ars(-1282458947))).Distinct().ToArray()) + dx.ars(-1282866134));
					}
					// A candidate qualifies only if every privilege linked to it is in the app
					// module set. For example, a role with privileges {A, B} qualifies when the
					// set holds A, B and C, but a role with {A, D} does not.
					IEnumerable<Guid> result = GroupPrivilegesByRole(entityCollection)
						.Where((KeyValuePair<Guid, List<Guid>> role) => role.Value.Except(inGuidPrivileges.Keys).Count() == 0)
						.Select((KeyValuePair<Guid, List<Guid>> role) => role.Key);
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282865942) + appModuleRoles.Count + dx.ars(-1282865966) + string.Join(dx.ars(-1282463435), appModuleRoles.Select((Guid g) => g.ToString())));
					}
					// The lazy query is run here. Null is returned when no candidate roles exist
					// or on any error, never an empty list from that path.
					return result.ToList();
				}
			}
			catch (Exception ex2)
			{
				if (debugger != null)
				{
					debugger.Error(dx.ars(-1282865955), ex2);
				}
			}
			return null;
		}

		private static IEnumerable<KeyValuePair<Guid, List<Guid>>> GroupPrivilegesByRole(EntityCollection entityCollection)
		{
			// Rows from the role-privilege join are grouped by role id, collecting the privilege
			// id read from the aliased link column.
			return entityCollection.Entities.GroupBy((Entity entity) => entity.Id, (Guid roleId, IEnumerable<Entity> entities) => new KeyValuePair<Guid, List<Guid>>(roleId, entities.Select((Entity entity) => (Guid)entity.GetAttributeValue<AliasedValue>(dx.ars(-1282865731) + "." + dx.ars(-1282596277)).Value).ToList()));
		}

		public static List<Guid> GetAppendAppModuleRoles(ManagedConnection inCrmConnection, Dictionary<Guid, string> outRelevantRoles = null, Dictionary<Guid, string> outNotRelevantRoles = null)
		{
			JSONLicensingRules.eSource outJsonSource;
			List<Guid> result = GetAppendAppModuleRoles(inCrmConnection, out outJsonSource, outRelevantRoles, outNotRelevantRoles);
			return result;
		}

		[Obsolete("Function is only required for legacy license view")]
		public static Dictionary<Guid, Tuple<string, int, string, bool>> AnalyzeAppendAppModuleRoles(ManagedConnection inCrmConnection)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = (inCrmConnection.localDebugger ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282866902), (string)null));
			}
			try
			{
				Dictionary<Guid, string> inGuidPrivileges = AppModulePrivilegesPlugin(debugger);
				Dictionary<Guid, Tuple<string, int, string, bool>> dictionary = new Dictionary<Guid, Tuple<string, int, string, bool>>();
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282866940));
				}
				string inFetchXml = dx.ars(-1282866026);
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282865481));
				}
				string fetchResult = inCrmConnection.CrmCommunicator.Fetch(inFetchXml, false, null);
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282865680) + inGuidPrivileges.Count + dx.ars(-1282866451));
				}
				XDocument xDocument = XDocument.Parse(fetchResult);
				// The same count rule as GetAppendAppModuleRoles decides which roles are examined
				// further.
				List<Guid> list = (from x in xDocument.Element(dx.ars(-1282852073)).Elements(dx.ars(-1282705510))
								   where int.Parse(x.Element(dx.ars(-1282852256)).Value) <= inGuidPrivileges.Count
								   select Guid.Parse(x.Element(dx.ars(-1282573534)).Value)).ToList();
				if (debugger != null)
				{
					debugger.Information(dx.ars(-1282865703) + list.Count + dx.ars(-1282865741) + string.Join(dx.ars(-1282463435), list.Select((Guid g) => g.ToString())));
				}
				foreach (XElement item in from x in xDocument.Element(dx.ars(-1282852073)).Elements(dx.ars(-1282705510))
										  where int.Parse(x.Element(dx.ars(-1282852256)).Value) > inGuidPrivileges.Count
										  select x)
				{
					if (!dictionary.ContainsKey(new Guid(item.Element(dx.ars(-1282573534)).Value)))
					{
						// Roles above the privilege count are recorded with their count and a text
						// carrying that limit, flagged true.
						dictionary.Add(new Guid(item.Element(dx.ars(-1282573534)).Value), new Tuple<string, int, string, bool>(item.Element(dx.ars(-1282860430)).Value, int.Parse(item.Element(dx.ars(-1282852256)).Value), dx.ars(-1282860419) + inGuidPrivileges.Count, true));
					}
				}
				if (list.Count > 0)
				{
					QueryExpression queryExpression = new QueryExpression(dx.ars(-1282573463));
					queryExpression.ColumnSet = new ColumnSet(dx.ars(-1282573534), dx.ars(-1282458947));
					LinkEntity rolePrivilegesLink = new LinkEntity(dx.ars(-1282573463), dx.ars(-1282573644), dx.ars(-1282573534), dx.ars(-1282573534), JoinOperator.Inner);
					rolePrivilegesLink.EntityAlias = dx.ars(-1282865731);
					rolePrivilegesLink.Columns = new ColumnSet(dx.ars(-1282596277));
					queryExpression.LinkEntities.Add(rolePrivilegesLink);
					// Unlike GetAppendAppModuleRoles, this query has no privilege link filter, so
					// every privilege of the role is compared.
					queryExpression.Criteria.AddCondition(dx.ars(-1282573534), ConditionOperator.In, list.Select((Guid g) => (object)g).ToArray());
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282866066));
					}
					EntityCollection entityCollection = inCrmConnection.CrmCommunicator.RetrieveMultiple(queryExpression);
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282866093) + string.Join(dx.ars(-1282463435), entityCollection.Entities.Select((Entity x) => x.GetAttributeValue<string>(dx.ars(-1282458947))).Distinct().ToArray()) + dx.ars(-1282866134));
					}
					IEnumerable<Guid> fullyCoveredRoles = GroupPrivilegesByRole(entityCollection)
						.Where((KeyValuePair<Guid, List<Guid>> role) => role.Value.Except(inGuidPrivileges.Keys).Count() == 0)
						.Select((KeyValuePair<Guid, List<Guid>> role) => role.Key);
					if (debugger != null)
					{
						debugger.Information(dx.ars(-1282865942) + list.Count + dx.ars(-1282865966) + string.Join(dx.ars(-1282463435), list.Select((Guid g) => g.ToString())));
					}
					foreach (XElement item3 in from x in xDocument.Element(dx.ars(-1282852073)).Elements(dx.ars(-1282705510))
											   where list.Contains(Guid.Parse(x.Element(dx.ars(-1282573534)).Value))
											   select x)
					{
						// Fully covered roles get flag false and all other candidates flag true.
						// The first entry recorded for a role id wins.
						if (fullyCoveredRoles.Contains(Guid.Parse(item3.Element(dx.ars(-1282573534)).Value)))
						{
							if (!dictionary.ContainsKey(new Guid(item3.Element(dx.ars(-1282573534)).Value)))
							{
								dictionary.Add(new Guid(item3.Element(dx.ars(-1282573534)).Value), new Tuple<string, int, string, bool>(item3.Element(dx.ars(-1282860430)).Value, int.Parse(item3.Element(dx.ars(-1282852256)).Value), dx.ars(-1282860492), false));
							}
						}
						else if (!dictionary.ContainsKey(new Guid(item3.Element(dx.ars(-1282573534)).Value)))
						{
							dictionary.Add(new Guid(item3.Element(dx.ars(-1282573534)).Value), new Tuple<string, int, string, bool>(item3.Element(dx.ars(-1282860430)).Value, int.Parse(item3.Element(dx.ars(-1282852256)).Value), dx.ars(-1282860522), true));
						}
					}
				}
				return dictionary;
			}
			catch (Exception ex)
			{
				if (debugger != null)
				{
					debugger.Error(dx.ars(-1282865955), ex);
				}
			}
			return null;
		}

		[Serializable]
		public enum COMPUTER_NAME_FORMAT
		{
			ComputerNameNetBIOS = 0,
			ComputerNameDnsHostname = 1,
			ComputerNameDnsDomain = 2,
			ComputerNameDnsFullyQualified = 3,
			ComputerNamePhysicalNetBIOS = 4,
			ComputerNamePhysicalDnsHostname = 5,
			ComputerNamePhysicalDnsDomain = 6,
			ComputerNamePhysicalDnsFullyQualified = 7
		}
	}
}
