using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

namespace System
{
    /// <summary>
    /// Extends attributes so that they have some methods that would normaly only exist
    /// on attributes
    /// </summary>
    public static class AttributeExtensions
    {
        /// <summary>
        /// Shared instance used only by Clone; the other methods create their own formatter.
        /// </summary>
        private static BinaryFormatter binfmt = new BinaryFormatter();

        /// <summary>
        /// Will serialize an object as a base 64 string.
        /// 
        /// It is used to make sure that object which aren't generaly serializeable get a consitant 
        /// serialization approach.
        /// </summary>
        public static string Serialize(this object source)
        {
            MemoryStream ms = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            // BinaryFormatter throws when source's type is not marked serializable.
            bf.Serialize(ms, source);

            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// This function will deserialize a serialized object.
        /// </summary>
        public static T Deserialize<T>(this string inSerialized)
        {
            BinaryFormatter bfmt = new BinaryFormatter();
            byte[] serialized = Convert.FromBase64String(inSerialized);
            // The cast throws when the stored object is not a T; bad base64 throws as well.
            return (T)bfmt.Deserialize(new MemoryStream(serialized));
        }

        /// <summary>
        /// This function will serialize an object in byte array format.
        /// </summary>
        public static byte[] SerializeRaw(this object source)
        {
            MemoryStream ms = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(ms, source);

            return ms.ToArray();
        }

        /// <summary>
        /// Converts an object from byte array format.
        /// </summary>
        public static T DeserializeRaw<T>(this byte[] inSerialized)
        {
            BinaryFormatter bfmt = new BinaryFormatter();
            byte[] serialized = inSerialized;
            return (T)bfmt.Deserialize(new MemoryStream(serialized));
        }

        /// <summary>
        /// Useful function that allows you to clone a return object by serializing and deserializing
        /// the object to create a deep clone
        /// </summary>
        public static object Clone(this object inSource)
        {
            // Any failure, such as a type that is not serializable, returns null, which callers
            // cannot tell apart from a null result.
            using (MemoryStream be = new MemoryStream())
            {
                try
                {
                    binfmt.Serialize(be, inSource);
                    // Rewinds so Deserialize reads from the start rather than from the end left by
                    // Serialize.
                    be.Seek(0, SeekOrigin.Begin);
                    return binfmt.Deserialize(be);
                }
                catch
                { }
            }

            return null;
        }


        /// <summary>
        /// This function can be used to strip serialized ness from an object
        /// </summary>
        public static string ToBinaryBase64(this object inSource)
        {
            using (MemoryStream memstrm = new MemoryStream())
            {
                BinaryFormatter binfmt = new BinaryFormatter();
                binfmt.Serialize(memstrm, inSource);

                return Convert.ToBase64String(memstrm.ToArray());
            }
        }

        /// <summary>
        /// This function can be used to convert an object to and from a serialized state
        /// </summary>
        public static T FromBinaryBase64<T>(this string inBase64Representation)
        {
            try
            {
                // A null string, bad base64 or a wrong type all end in the catch and give
                // default(T), while Deserialize<T> throws instead.
                using (MemoryStream memstrm = new MemoryStream(Convert.FromBase64CharArray(inBase64Representation.ToCharArray(), 0, inBase64Representation.Length)))
                {
                    BinaryFormatter binfmt = new BinaryFormatter();
                    return (T)binfmt.Deserialize(memstrm);
                }
            }
            catch (Exception)
            {
                return default(T);
            }
        }


        /// <summary>
        /// Searches a types attributes for an attribute that is sepcific in the generic and gets a
        /// value from that attribute using the valueSelector function.
        /// </summary>
        public static TValue GetAttributeValue<TAttribute, TValue>(this Type type, Func<TAttribute, TValue> valueSelector) where TAttribute : Attribute
        {
            // Inherited attributes count as well; when several match, only the first is used, and
            // without a match the selector is never called.
            var att = type.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() as TAttribute;
            if (att != null)
            {
                return valueSelector(att);
            }

            return default(TValue);
        }


        /// <summary>
        /// Searches a types attributes for an attribute that is specific in the generic and returns
        /// the attribute
        /// </summary>
        public static TAttribute GetAttribute<TAttribute>(this Type type) where TAttribute : Attribute
        {
            var att = type.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() as TAttribute;
            if (att != null)
            {
                return att;
            }

            // default(TAttribute) is null, since TAttribute is a class.
            return default(TAttribute);
        }

        /// <summary>
        /// Tries to get a public property and if it fails it returns null
        /// </summary>
        public static T GetProperty<T>(this object source, string inPropertyName, object[] index = null, BindingFlags inBinding = BindingFlags.Public | BindingFlags.Instance)
        {
            try
            {
                // A missing property makes GetProperty return null, and the resulting exception is
                // caught, as is a value that will not cast to T; both give default(T).
                return (T)source.GetType().GetProperty(inPropertyName, inBinding).GetValue(source, index);
            }
            catch
            {
                return default(T);
            }
        }
    }
}
