/*
 * Turns a JSON string into an instance of T. It first looks for a public static DeserializeJson or
 * deserializeJson method on T that returns T and takes a string as its first parameter. If there
 * is no such method, it reads the text with DataContractJsonSerializer instead. The reflection
 * lookup runs once per type full name, and its result is kept in a shared static cache.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IdentityModel.Protocols.WSTrust;
using System.IdentityModel.Tokens;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;

internal sealed class FactoryResolver
{
    /// <summary>
    /// Keyed by type full name. A null value records that the type has no matching factory, so
    /// later calls go straight to the serializer without searching again.
    /// </summary>
    private static ConcurrentDictionary<string, MethodInfo> factoryCache = new ConcurrentDictionary<string, MethodInfo>();

    private static T DeserializeJson<T>(string jsonResponse)
    {
        string typeName = typeof(T).FullName;
        MethodInfo specific = null;
        if (factoryCache.ContainsKey(typeof(T).FullName))
        {
            factoryCache.TryGetValue(typeName, out specific);
        }
        else
        {
            specific = typeof(T).GetMethods(BindingFlags.Static | BindingFlags.Public)
                .Where(i => (i.Name == "DeserializeJson" || i.Name == "deserializeJson") && i.ReturnType == typeof(T))
                .Where(i =>
                {
                    var produceParam = i.GetParameters().FirstOrDefault();
                    return produceParam != null && produceParam.ParameterType == typeof(string);
                })
                .FirstOrDefault();
            factoryCache.TryAdd(typeName, specific);
        }
        if (specific != null)
        {
            return (T)specific.Invoke(null, new object[] { jsonResponse });
        }

        // The text is encoded as UTF-8 bytes before the serializer reads it.
        return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(jsonResponse)));
    }
}
