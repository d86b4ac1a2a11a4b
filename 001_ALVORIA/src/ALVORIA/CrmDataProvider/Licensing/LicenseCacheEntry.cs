/*
 * Serializable license cache record holding a LicenseResult, subscription and build numbers, and
 * collected settings values, converted to and from UTF-8 JSON. The constructor stores the runtime
 * type name in TypeName so deserialization can return the right subclass. The virtual Serializer
 * lets a subclass write with its own data contract.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ALVORIA.CrmDataProvider.Licensing;

[DataContract]
public class LicenseCacheEntry
{
	private static DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(LicenseCacheEntry));

	protected static List<string> CollectSettingsFields = new List<string>();

	[DataMember]
	protected string TypeName { get; set; }

	[DataMember]
	public LicenseResult LicenseResult { get; set; }

	[DataMember]
	public int SubscriptionNumber { get; set; } = -1;

	[DataMember]
	public string BuildNumber { get; set; } = dx.ars(-1282719372);

	[DataMember]
	public Dictionary<string, string> SettingsKeys { get; protected set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

	/// <summary>
	/// Not a data member, so it is not written to JSON and is 0 on deserialized entries.
	/// </summary>
	public int AzureProductId { get; set; }

	protected virtual DataContractJsonSerializer Serializer => jsonSerializer;

	/// <summary>
	/// Reads the JSON as the base type first. When TypeName names LicenseCacheEntryAutoMerge, the
	/// same text is deserialized again as that subclass.
	/// </summary>
	public static explicit operator LicenseCacheEntry(string inJson)
	{
		LicenseCacheEntry licenseCacheEntry = null;
		licenseCacheEntry = (LicenseCacheEntry)jsonSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
		if (licenseCacheEntry.TypeName == typeof(LicenseCacheEntryAutoMerge).Name)
		{
			return (LicenseCacheEntryAutoMerge)inJson;
		}
		return licenseCacheEntry;
	}

	public LicenseCacheEntry(int inAzureProductId)
	{
		AzureProductId = inAzureProductId;
		TypeName = GetType().Name;
	}

	/// <summary>
	/// Calls settingsReader once for each name in the shared static CollectSettingsFields list that
	/// is missing from SettingsKeys. Existing values, matched case-insensitively, are never
	/// overwritten.
	/// </summary>
	public void ReadSettings(Func<string, string> settingsReader)
	{
		foreach (string collectSettingsField in CollectSettingsFields)
		{
			if (!SettingsKeys.ContainsKey(collectSettingsField))
			{
				SettingsKeys.Add(collectSettingsField, settingsReader(collectSettingsField));
			}
		}
	}

	public MemoryStream ToJsonStreamUTF8()
	{
		MemoryStream memoryStream = new MemoryStream();
		Serializer.WriteObject(memoryStream, this);
		Encoding.UTF8.GetString(memoryStream.ToArray(), 0, (int)memoryStream.Position);
		// Rewound so the caller, who owns the stream, reads the JSON from the start.
		memoryStream.Seek(0L, SeekOrigin.Begin);
		return memoryStream;
	}

	public string ToJsonStringUTF8()
	{
		using MemoryStream memoryStream = new MemoryStream();
		Serializer.WriteObject(memoryStream, this);
		return Encoding.UTF8.GetString(memoryStream.ToArray(), 0, (int)memoryStream.Position);
	}
}
