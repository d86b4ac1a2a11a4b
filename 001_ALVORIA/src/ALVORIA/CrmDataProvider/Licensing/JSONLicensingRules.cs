/*
 * Builds the licensing rule set for the CRM data provider by layering downloaded JSON over
 * built-in defaults. Rules fetches a base rule file and, when given an organisation name, an
 * organisation-specific file, each through RetrieveRemotePriv. RetrieveRemotePriv decrypts the
 * payload unless it already looks like plain JSON, then deserializes it with the explicit string
 * operator. Merge unions the lists of the earlier layer into the later one, and Source records
 * which layers were found. The finished object renders FetchXML filter fragments from its role and
 * privilege lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Text;
using System.Threading;

namespace ALVORIA.CrmDataProvider.Licensing;

[DataContract]
public class JSONLicensingRules
{
	/// <summary>
	/// Static means only the built-in defaults were used, Online that the base remote file was
	/// merged in, and SpecificOnline that an organisation file was merged on top.
	/// </summary>
	public enum eSource
	{
		Static,
		Online,
		SpecificOnline
	}

	/// <summary>
	/// Rules raises this with a null sender and empty EventArgs when the base file cannot be
	/// retrieved, just before it falls back to the defaults.
	/// </summary>
	public static EventHandler OnDefaultJsonUnavailable;

	private WhitelistRoles _whiteListRoles;

	/// <summary>
	/// Rules formats this template with one argument: an empty string for the base file, or the
	/// organisation name for the specific file.
	/// </summary>
	private static readonly string JSONConfig = dx.ars(-1282855647);

	private static readonly DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(JSONLicensingRules));

	/// <summary>
	/// Serves as the fallback result and as the layer merged into the base remote file.
	/// </summary>
	private static readonly JSONLicensingRules _defaultRules = new JSONLicensingRules
	{
		AllowedPrivileges = new List<string>
		{
			dx.ars(-1282855649),
			dx.ars(-1282855478),
			dx.ars(-1282855503),
			dx.ars(-1282855524),
			dx.ars(-1282855861)
		},
		IgnorePrivilegeAccessRight = new List<int> { 0, 1 },
		VerifyRoles = new VerifyRoles
		{
			ByGuid = new List<string>(),
			ByName = new List<string> { dx.ars(-1282855882) }
		},
		TeamMemberSKUs = new List<string>
		{
			dx.ars(-1282855931),
			dx.ars(-1282855696)
		},
		SingleAssignmentIgnoreSKUs = new List<string>(),
		CRMSkuNameFilter = new List<string>
		{
			dx.ars(-1282855713),
			dx.ars(-1282855762)
		},
		KnownCRMSKUs = new List<string>
		{
			dx.ars(-1282855750),
			dx.ars(-1282858143),
			dx.ars(-1282858164),
			dx.ars(-1282858181),
			dx.ars(-1282858010),
			dx.ars(-1282858035),
			dx.ars(-1282858056),
			dx.ars(-1282858393),
			dx.ars(-1282858414),
			dx.ars(-1282858439),
			dx.ars(-1282858268),
			dx.ars(-1282858285),
			dx.ars(-1282858306),
			dx.ars(-1282858651),
			dx.ars(-1282855931),
			dx.ars(-1282855696),
			dx.ars(-1282858672)
		},
		AccumulativePowAppPerAppSKUs = new List<string> { dx.ars(-1282858689) }
	};

	/// <summary>
	/// Malformed JSON throws here, and RetrieveRemotePriv counts that as a failed attempt. The
	/// serializer does not run constructors or initializers, so members missing from the JSON come
	/// back null unless a getter guards them.
	/// </summary>
	public static explicit operator JSONLicensingRules(string inJson)
	{
		return (JSONLicensingRules)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
	}

	/// <summary>
	/// Makes up to inMaxRetries download attempts, which is one attempt by default. It returns the
	/// first payload that deserializes, and returns null when the file is missing or every attempt
	/// fails; all exceptions are swallowed.
	/// </summary>
	private static JSONLicensingRules RetrieveRemotePriv(string inCDNLink, int inMaxRetries = 1)
	{
		JSONLicensingRules jSONLicensingRules = null;
		try
		{
			TimeoutWebClient webClient = new TimeoutWebClient(5000);
			int num = 0;
			while (num < inMaxRetries)
			{
				try
				{
					bool flag = false;
					string text = Encoding.UTF8.GetString(webClient.DownloadData(inCDNLink))?.Trim() ?? string.Empty;
					try
					{
						// Text shorter than four characters, or starting with '{' or '[', is
						// treated as plain JSON; anything else goes through DecryptLicenseResult
						// first.
						if (text.Length < 4 || text.FirstOrDefault() == '{' || text.FirstOrDefault() == '[')
						{
							flag = true;
						}
						else
						{
							text = EnigmaEvaluationService.DecryptLicenseResult(text);
						}
					}
					catch
					{
						// If decryption throws, the undecrypted text is deserialized as it is and
						// handled like plain JSON.
						flag = true;
					}
					jSONLicensingRules = (JSONLicensingRules)text;
					if (flag)
					{
						// Whitelist GUIDs are kept only from payloads that were decrypted
						// successfully.
						jSONLicensingRules?.WhitelistRoles?.ByGuid?.Clear();
					}
					jSONLicensingRules.Source = eSource.Online;
					break;
				}
				catch (WebException ex)
				{
					// A 404 ends the loop at once. Other web errors, including ones with no
					// response, move on to the next attempt without a pause.
					if (((ex.Response as HttpWebResponse)?.StatusCode ?? HttpStatusCode.BadRequest) == HttpStatusCode.NotFound)
					{
						break;
					}
				}
				catch
				{
					// Any other failure, such as malformed JSON or a null result, waits 200 ms
					// before the next attempt.
					Thread.Sleep(200);
				}
				num++;
			}
		}
		catch
		{
		}
		return jSONLicensingRules;
	}

	/// <summary>
	/// Mutates and returns inTarget, unioning each list from inSource into the matching target
	/// list. Target entries keep their order, new source entries are appended and duplicates are
	/// dropped.
	/// </summary>
	private static JSONLicensingRules Merge(JSONLicensingRules inSource, JSONLicensingRules inTarget)
	{
		JSONLicensingRules jSONLicensingRules = inTarget;
		jSONLicensingRules.Source = inSource.Source;
		// Example: a target of [A, B] and a source of [B, C] give [A, B, C].
		inTarget.AllowedPrivileges = new List<string>(inTarget.AllowedPrivileges.Union(inSource?.AllowedPrivileges ?? new List<string>()));
		inTarget.SingleAssignmentIgnoreSKUs = new List<string>(inTarget.SingleAssignmentIgnoreSKUs.Union(inSource?.SingleAssignmentIgnoreSKUs ?? new List<string>()));
		inTarget.IgnorePrivilegeAccessRight = new List<int>(inTarget.IgnorePrivilegeAccessRight.Union(inSource?.IgnorePrivilegeAccessRight ?? new List<int>()));
		inTarget.TeamMemberSKUs = new List<string>(inTarget.TeamMemberSKUs.Union(inSource?.TeamMemberSKUs ?? new List<string>()));
		// A deserialized target may hold null here, so the list is replaced with an empty one
		// before the union.
		if (inTarget.CRMSkuNameFilter == null)
		{
			inTarget.CRMSkuNameFilter = new List<string>();
		}
		inTarget.CRMSkuNameFilter = new List<string>(inTarget.CRMSkuNameFilter.Union(inSource?.CRMSkuNameFilter ?? new List<string>()));
		if (inTarget.KnownCRMSKUs == null)
		{
			inTarget.KnownCRMSKUs = new List<string>();
		}
		inTarget.KnownCRMSKUs = new List<string>(inTarget.KnownCRMSKUs.Union(inSource?.KnownCRMSKUs ?? new List<string>()));
		inTarget.VerifyRoles.ByGuid = new List<string>(inTarget.VerifyRoles.ByGuid.Union(inSource?.VerifyRoles?.ByGuid ?? new List<string>()));
		inTarget.VerifyRoles.ByName = new List<string>(inTarget.VerifyRoles.ByName.Union(inSource?.VerifyRoles?.ByName ?? new List<string>()));
		inTarget.WhitelistRoles.ByGuid = new List<string>(inTarget.WhitelistRoles.ByGuid.Union(inSource?.WhitelistRoles?.ByGuid ?? new List<string>()));
		if (inTarget.KnownCommonSKULicenses == null)
		{
			inTarget.KnownCommonSKULicenses = new List<string>();
		}
		return inTarget;
	}

	/// <summary>
	/// Layers the defaults, then the base file, then the organisation file if the name is not
	/// blank. Each Merge uses the newer download as the target, so the result is the last file
	/// found. If no file is found, the result is the shared default instance.
	/// </summary>
	public static JSONLicensingRules Rules(string inUniqueOrganisationName)
	{
		JSONLicensingRules jSONLicensingRules = null;
		JSONLicensingRules jSONLicensingRules2 = RetrieveRemotePriv(string.Format(JSONConfig, string.Empty));
		if (jSONLicensingRules2 != null)
		{
			jSONLicensingRules = Merge(_defaultRules, jSONLicensingRules2);
			jSONLicensingRules.Source = eSource.Online;
		}
		else
		{
			OnDefaultJsonUnavailable?.Invoke(jSONLicensingRules2, new EventArgs());
			// The static instance itself is returned, so every fallback overwrites its Source and
			// CreatedOn, and all callers share that one object.
			jSONLicensingRules = _defaultRules;
			jSONLicensingRules.Source = eSource.Static;
		}
		if (!string.IsNullOrWhiteSpace(inUniqueOrganisationName))
		{
			JSONLicensingRules jSONLicensingRules3 = RetrieveRemotePriv(string.Format(JSONConfig, inUniqueOrganisationName));
			if (jSONLicensingRules3 != null)
			{
				jSONLicensingRules = Merge(jSONLicensingRules, jSONLicensingRules3);
				jSONLicensingRules.Source = eSource.SpecificOnline;
			}
		}
		jSONLicensingRules.CreatedOn = DateTime.UtcNow;
		return jSONLicensingRules;
	}

	/// <summary>
	/// Adds one name equality condition per entry in VerifyRoles.ByName. For ByGuid it adds either
	/// one roleid equality or one in condition. All values are XML-escaped, and if both lists are
	/// empty the result is an empty filter element.
	/// </summary>
	public string RoleFilter
	{
		get
		{
			string text = string.Empty;
			text += "<filter>";
			if (VerifyRoles.ByName.Count > 0)
			{
				if (VerifyRoles.ByName.Count == 1)
				{
					text = text + "<condition attribute=\"name\" operator=\"eq\" value=\"" + SecurityElement.Escape(VerifyRoles.ByName.First()) + "\" />";
				}
				else
				{
					foreach (string item in VerifyRoles.ByName)
					{
						text = text + "<condition attribute=\"name\" operator=\"eq\" value=\"" + SecurityElement.Escape(item) + "\" />";
					}
				}
			}
			if (VerifyRoles.ByGuid.Count > 0)
			{
				if (VerifyRoles.ByGuid.Count == 1)
				{
					text = text + "<condition attribute=\"roleid\" operator=\"eq\" value=\"" + SecurityElement.Escape(VerifyRoles.ByGuid.First()) + "\" />";
				}
				else
				{
					text = text + "<condition attribute=\"roleid\" operator=\"in\">" + string.Join("", VerifyRoles.ByGuid.Select((string s) => SecurityElement.Escape(s))) + "</condition>";
				}
			}
			text += "</filter>";
			return text;
		}
	}

	/// <summary>
	/// Inside an or filter, adds an accessright exclusion: ne for one value, not-in for several. It
	/// also adds a nested filter on privilege names from AllowedPrivileges: eq for one, in for
	/// several. If both lists are empty, only the wrapping elements are written.
	/// </summary>
	public string PrivilegeFilter
	{
		get
		{
			string text = string.Empty;
			string text2 = "</filter>";
			text = text + "<filter type=\"and\">" + text2 + "<filter>" + text2 + "<filter type=\"or\">";
			if (IgnorePrivilegeAccessRight.Count > 0 || AllowedPrivileges.Count > 0)
			{
				text += "<filter>";
				if (IgnorePrivilegeAccessRight.Count > 0)
				{
					if (IgnorePrivilegeAccessRight.Count == 1)
					{
						text += $"<condition attribute=\"accessright\" operator=\"ne\" value=\"{IgnorePrivilegeAccessRight.First()}\" />";
					}
					else
					{
						text = text + "<condition attribute=\"accessright\" operator=\"not-in\">" + string.Join("", IgnorePrivilegeAccessRight) + "</condition>";
					}
				}
				if (AllowedPrivileges.Count > 0)
				{
					text += "<filter>";
					if (AllowedPrivileges.Count > 0)
					{
						if (AllowedPrivileges.Count == 1)
						{
							text = text + "<condition attribute=\"name\" operator=\"eq\" value=\"" + SecurityElement.Escape(AllowedPrivileges.First()) + "\" />";
						}
						else
						{
							text = text + "<condition attribute=\"name\" operator=\"in\">" + string.Join("", AllowedPrivileges.Select((string s) => SecurityElement.Escape(s))) + "</condition>";
						}
					}
					text += "</filter>";
				}
				text += "</filter>";
			}
			return text + "</filter></filter></filter>";
		}
	}

	[DataMember]
	public VerifyRoles VerifyRoles { get; set; }

	[DataMember]
	public WhitelistRoles WhitelistRoles
	{
		// Created on first access so the property is never null after deserialization; Merge and
		// RetrieveRemotePriv dereference it without checking.
		get
		{
			if (_whiteListRoles == null)
			{
				_whiteListRoles = new WhitelistRoles();
			}
			return _whiteListRoles;
		}
		set
		{
			_whiteListRoles = value;
		}
	}

	[DataMember]
	public List<int> IgnorePrivilegeAccessRight { get; set; } = new List<int>();

	[DataMember]
	public List<string> AllowedPrivileges { get; set; } = new List<string>();

	[DataMember]
	public List<string> TeamMemberSKUs { get; set; } = new List<string>();

	[DataMember]
	public List<string> SingleAssignmentIgnoreSKUs { get; set; } = new List<string>();

	[DataMember]
	public List<string> KnownCommonSKULicenses { get; set; } = new List<string>();

	[DataMember]
	public List<string> KnownCRMSKUs { get; set; } = new List<string>();

	[DataMember]
	public List<string> CRMSkuNameFilter { get; set; } = new List<string>();

	[DataMember]
	public List<string> AccumulativePowAppPerAppSKUs { get; set; } = new List<string>();

	public eSource Source { get; set; } = eSource.Static;

	/// <summary>
	/// Not serialized, so deserialized objects hold the default DateTime until Rules stamps them.
	/// </summary>
	public DateTime CreatedOn { get; private set; } = DateTime.UtcNow;

	public JSONLicensingRules()
	{
		AllowedPrivileges = new List<string>();
		IgnorePrivilegeAccessRight = new List<int>();
		VerifyRoles = new VerifyRoles();
		TeamMemberSKUs = new List<string>();
		SingleAssignmentIgnoreSKUs = new List<string>();
		WhitelistRoles = new WhitelistRoles();
		KnownCRMSKUs = new List<string>();
		CRMSkuNameFilter = new List<string>();
		AccumulativePowAppPerAppSKUs = new List<string>();
		KnownCommonSKULicenses = new List<string>();
	}
}
