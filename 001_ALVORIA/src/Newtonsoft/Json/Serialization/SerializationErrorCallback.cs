/*
 * Error callback variant that also receives an ErrorContext describing the failure.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json.Serialization;

namespace Newtonsoft.Json.Serialization
{
    public delegate void SerializationErrorCallback(object o, StreamingContext context, ErrorContext errorContext);
}
