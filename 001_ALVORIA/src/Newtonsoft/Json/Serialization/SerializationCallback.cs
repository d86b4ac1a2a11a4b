/*
 * Delegate for callbacks run with an object and its StreamingContext during serialization.
 */
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Newtonsoft.Json.Serialization
{
    public delegate void SerializationCallback(object o, StreamingContext context);
}
