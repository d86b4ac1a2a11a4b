/*
 * Holds a cached serialized payload together with its signing time, and parses SharePoint JSON
 * responses into T. If the body cannot be read as T, parsing retries it as an OData null marker.
 * When that flag is true, the result is a new, default-constructed T.
 */
using System;
using System.ServiceModel.Channels;
using System.Text;
using System.Collections.Concurrent;

internal sealed class CachedEntry
{
    byte[] serializedMsg;
    DateTime signingTime;
    public byte[] GetPayload() { return serializedMsg; }
    public void SetPayload(byte[] value) { serializedMsg = value; }
    public DateTime GetTimestamp() { return signingTime; }
    public void SetTimestamp(DateTime value) { signingTime = value; }
}



internal static class JsonResponseParser<T> where T : class
{

    /// <summary>
    /// Both serializers are built once for each closed T, because they are statics of the generic
    /// class.
    /// </summary>
    static System.Runtime.Serialization.Json.DataContractJsonSerializer NullResponseSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(SharepointRESTAPI.JSON.Sharepoint.JSONNullResponse));

    static System.Runtime.Serialization.Json.DataContractJsonSerializer ResponseSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));

    public static T Parse(string jsonResponse)
    {

        // Stays null when the body is neither a T nor a null marker whose flag is true.
        T result = default(T);
        try
        {

            result = (T)ResponseSerializer.ReadObject(new System.IO.MemoryStream(Encoding.UTF8.GetBytes(jsonResponse)));
        }
        
        catch
        {
            try
            {
                    
                var nullvalue = ((SharepointRESTAPI.JSON.Sharepoint.JSONNullResponse)NullResponseSerializer.ReadObject(new System.IO.MemoryStream(Encoding.UTF8.GetBytes(jsonResponse))));
                        

                if (nullvalue != null && nullvalue.odata_null)
                {
                    // T needs a public parameterless constructor; otherwise this call throws.
                    result = (T)Activator.CreateInstance(typeof(T));
                }
                       
            }         
            catch
            {
                // If reading the null marker also fails, that exception propagates, not the one
                // from the first attempt.
                throw;
            }
        }

        return result;
    }





}
