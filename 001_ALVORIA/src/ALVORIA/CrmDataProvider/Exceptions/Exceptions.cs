/*
 * Turns exceptions into JSON text and defines two exception types that carry extra failure data.
 * Reading JSONMsgException.Message builds a JSONException tree from the exception itself: its
 * message, its error code, its public read-write properties, a Base64 stack trace and,
 * recursively, its inner exceptions. The tree is serialized with DataContractJsonSerializer and
 * placed into MessagePattern. ErrorCode is either a value that was set, or one read from the first
 * FaultException in the inner chain whose Detail.ErrorCode parses as an int.
 * ServiceCriticalException tags a failure with an impact category and joins the messages of its
 * inner chain into its own Message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.Text;

namespace ALVORIA.CrmDataProvider.Exceptions
{
    /// <summary>
    /// Serialization shape for one exception; InnerException nests the same shape, so a chain
    /// becomes nested JSON objects.
    /// </summary>
    [DataContract]
    class JSONException
    {
        private string roMessage;
        private int roErrorCode;
        private Dictionary<string, string> roProperties = new Dictionary<string, string>();
        private string roStackTrace;
        private JSONException roInnerException;

        /// <summary>
        /// A single serializer instance is shared by every conversion.
        /// </summary>
        private static DataContractJsonSerializer roSerializer =
            new DataContractJsonSerializer(typeof(JSONException));

        [DataMember]
        public String Message { get { return roMessage; } set { roMessage = value; } }

        [DataMember]
        public int ErrorCode { get { return roErrorCode; } set { roErrorCode = value; } }

        [DataMember]
        public Dictionary<String, String> Properties { get { return roProperties; } set { roProperties = value; } }

        [DataMember]
        public String StackTrace { get { return roStackTrace; } set { roStackTrace = value; } }

        [DataMember]
        public JSONException InnerException { get { return roInnerException; } set { roInnerException = value; } }

        public static explicit operator string(JSONException inJSONException)
        {
            using (var ms = new MemoryStream())
            {
                roSerializer.WriteObject(ms, inJSONException);
                // After WriteObject, Position equals the number of bytes written, so the decoded
                // text is exactly the serialized JSON.
                return (Encoding.UTF8.GetString(ms.ToArray(), 0, (int)ms.Position));
            }
        }
    }

    public class JSONMsgException : Exception
    {
        /// <summary>
        /// The {0} slot receives the serialized JSON built in Message.
        /// </summary>
        protected string _pattern = "&errmessage:{0}";

        /// <summary>
        /// Stays null until the ErrorCode setter runs; once set, the getter returns it without
        /// walking the inner chain.
        /// </summary>
        private int? roErrorCode;

        public JSONMsgException(string message) : base(message) { }
        public JSONMsgException(string message, Exception innerException) : base(message, innerException) { }

        protected JSONMsgException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
          : base(info, context)
        { }

        public virtual string MessagePattern
        {
            get
            {
                return _pattern;
            }
        }

        public int ErrorCode
        {
            get
            {
                if (roErrorCode.HasValue)
                {
                    return roErrorCode.Value;
                }
                // Walks the whole inner chain, starting below this exception.
                for (var thisInnerException = InnerException; thisInnerException != null; thisInnerException = thisInnerException.InnerException)
                {
                    if (thisInnerException is FaultException)
                    {
                        // Detail is found by reflection on the runtime type, because it lives on
                        // the generic FaultException subclass rather than on FaultException
                        // itself.
                        var detailProperty = thisInnerException.GetType().GetProperty("Detail", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                        if (detailProperty != null)
                        {
                            var detailValue = detailProperty.GetValue(thisInnerException);
                            var errorCodeProperty = detailValue?.GetType().GetProperty("ErrorCode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                            if (errorCodeProperty != null)
                            {
                                var errorCode = 0;
                                // Example: a Detail.ErrorCode of 42 returns 42; a value that does
                                // not parse, or a null value, fails TryParse and the walk moves on
                                // to the next inner exception.
                                if (Int32.TryParse(errorCodeProperty.GetValue(detailValue)?.ToString() ?? String.Empty, out errorCode))
                                {
                                    return errorCode;
                                }
                            }
                        }
                    }
                }
                // Reached when no code was set and no fault in the chain carries a parsable code.
                return 0;
            }
            set
            {
                roErrorCode = value;
            }
        }

        private static JSONException PackageException(Exception inException, bool inPackageStackTrace, bool inPackageInnerExceptions)
        {
            var json = new JSONException();
            if (inException is JSONMsgException)
            {
                // BaseMessage is used instead of Message because Message calls this method, and
                // reading it here would recurse without end.
                json.Message = ((JSONMsgException)inException).BaseMessage;
                json.ErrorCode = ((JSONMsgException)inException).ErrorCode;
            }
            else
            {
                json.Message = inException.Message;
            }
            var inExceptionProperties = inException.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            // Only properties with both an accessor to read and one to write are copied, so the
            // read-write ErrorCode of a JSONMsgException also appears in Properties.
            foreach (var thisProperty in inExceptionProperties.Where(p => p.CanRead && p.CanWrite))
            {
                // Skips a repeated property name, since Add would throw on a duplicate key.
                if (!json.Properties.ContainsKey(thisProperty.Name))
                {
                    // Properties whose value is null are left out.
                    var propertyValue = thisProperty.GetValue(inException)?.ToString();
                    if (propertyValue != null)
                        json.Properties.Add(thisProperty.Name, propertyValue);
                }
            }

            if (inPackageStackTrace)
            {
                // A missing stack trace, as on an exception that was never thrown, becomes an
                // empty Base64 string.
                json.StackTrace = Convert.ToBase64String(Encoding.ASCII.GetBytes(inException.StackTrace ?? string.Empty));
            }
            if (inPackageInnerExceptions && inException.InnerException != null)
            {
                // Inner exceptions are always packaged with their stack traces and their own inner
                // exceptions, whatever flags the caller passed.
                json.InnerException = PackageException(inException.InnerException, true, true);
            }

            return (json);
        }

        protected string BaseMessage
        {
            get
            {
                return (base.Message);
            }
        }
        public override string Message
        {
            get
            {
                // Every read packages and serializes the whole chain again.
                return string.Format(MessagePattern, ((string)PackageException(this, true, true)));
            }
        }
    }

    public class ServiceCriticalException : Exception
    {
        /// <summary>
        /// Untyped is the impact assigned by the constructor that takes no impact.
        /// </summary>
        public enum eSystemImpact
        {
            Licensing,
            CrmConnection,
            SPConnection,
            TraceDatabase,
            Untyped
        }

        private eSystemImpact roImpact;

        public ServiceCriticalException(eSystemImpact inImpact) : base()
        {
            _init(inImpact);
        }

        public ServiceCriticalException(string message, eSystemImpact inImpact) : base(message)
        {
            _init(inImpact);
        }

        public ServiceCriticalException(string message, eSystemImpact inImpact, Exception innerException) : base(message, innerException)
        {
            _init(inImpact);
        }

        public ServiceCriticalException(string message, Exception innerException) : base(message, innerException)
        {
            _init(eSystemImpact.Untyped);
        }

        public eSystemImpact Impact
        {
            get
            {
                return roImpact;
            }
        }

        private void _init(eSystemImpact inImpact)
        {
            roImpact = inImpact;
        }

        /// <summary>
        /// Only this exception's own text, without the inner messages that Message appends.
        /// </summary>
        public string FlatMessage
        {
            get
            {
                return base.Message;
            }
        }

        /// <summary>
        /// Tests this exception first, then each inner one; IsAssignableFrom also matches
        /// subclasses, so passing typeof(Exception) always returns true.
        /// </summary>
        public bool ContainsExceptionOfType(Type inType)
        {
            for (var ex = this as Exception; ex != null; ex = ex.InnerException)
            {
                if (inType.IsAssignableFrom(ex.GetType()))
                {
                    return (true);
                }
            }
            return (false);
        }
        /// <summary>
        /// Example: message "A" with an inner exception "B" yields "A", a newline, then "B".
        /// </summary>
        public override string Message
        {
            get
            {
                var sMessage = base.Message;
                var exInner = this.InnerException;
                while (exInner != null)
                {
                    sMessage += System.Environment.NewLine + exInner.Message;
                    exInner = exInner.InnerException;
                }
                return (sMessage);
            }
        }
    }
}
