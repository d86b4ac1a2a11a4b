/*
 * Cache entry subclass that supplies its own serializer, so the base class writes this type's JSON
 * with this type's data contract, and its TypeName routes deserialization back here.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ALVORIA.CrmDataProvider.Licensing;

[DataContract]
public class LicenseCacheEntryAutoMerge : LicenseCacheEntry
{
	private static DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(LicenseCacheEntryAutoMerge));

	public LicenseCacheEntryAutoMerge(int inAzureProductId) : base(inAzureProductId)
	{
	}

	protected override DataContractJsonSerializer Serializer => jsonSerializer;

	public static explicit operator LicenseCacheEntryAutoMerge(string inJson)
	{
		return (LicenseCacheEntryAutoMerge)jsonSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
	}
}
