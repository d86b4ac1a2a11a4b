/*
 * Turns a serialized authentication result into the claims of the token it carries.
 * DecryptSerializedAdalConnection decodes a base64 binary-serialized string dictionary and passes
 * its "Result" entry to DecryptAuthResult. DecryptAuthResult parses that entry as JSON into
 * AuthResultJSON, takes the ID token (or the access token when the ID token is empty) and
 * base64-decodes its second dot-separated segment. That JSON segment is then read into
 * TokenIdJSON. The binder limits which types the binary step may create, and each JSON type keeps
 * one static serializer for its explicit string conversion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    /// <summary>
    /// Holds the decoding logic in a nested class and the public claims type it returns.
    /// </summary>
    public class AdalTokenInfo
    {
        /// <summary>
        /// Stateless and static only; callers use either entry point depending on whether they hold
        /// the binary-serialized wrapper or the raw JSON result.
        /// </summary>
        public class TokenDecrpytion
        {
            #region Decrypt
            /// <summary>
            /// A non-base64 input throws FormatException, a missing "Result" key throws
            /// KeyNotFoundException, and a root object that is not Dictionary&lt;string, string&gt;
            /// fails the binder or the cast.
            /// </summary>
            public static TokenIdJSON DecryptSerializedAdalConnection(string inSerialized)
            {
                byte[] dataBytes;
                // The binder must be set before Deserialize is called, since it is consulted for
                // every type name in the stream; without it any serializable type named in the
                // payload could be created.
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                binFormatter.Binder = new AdalConnectionBinder();

                dataBytes = Convert.FromBase64String(inSerialized);

                // Only the "Result" value is used; any other dictionary entries are ignored.
                return DecryptAuthResult(((Dictionary<string, string>)binFormatter.Deserialize(new MemoryStream(dataBytes)))["Result"]);
            }

            /// <summary>
            /// Can be called directly with the JSON text, skipping the binary wrapper.
            /// </summary>
            public static TokenIdJSON DecryptAuthResult(string inAuthResult)
            {
                // The cast runs the JSON conversion operator below; members absent from the JSON
                // stay null, false or zero.
                AuthResultJSON lvAuthResult = (AuthResultJSON)inAuthResult;
                string lcIdToken = lvAuthResult.IdToken;

                // If both tokens are null, the Split call below throws NullReferenceException.
                if (string.IsNullOrEmpty(lcIdToken))
                    lcIdToken = lvAuthResult.AccessToken;
                // RemoveEmptyEntries drops empty segments, so index 1 is the second non-empty
                // segment; a token with fewer than two segments throws IndexOutOfRangeException.
                string[] lcTokenParts = lcIdToken.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                // Base64url drops trailing padding, but Convert.FromBase64String requires a length
                // that is a multiple of 4, so "=" is appended until it is. A 22-character segment
                // becomes 24. Characters '-' and '_' are first mapped back to '+' and '/', so a
                // payload containing them decodes as well.
                lcTokenParts[1] = lcTokenParts[1].Replace('-', '+').Replace('_', '/');
                while (lcTokenParts[1].Length % 4 != 0)
                {
                    lcTokenParts[1] += "=";
                }
                // The decoded bytes are read as UTF-8 text, and that JSON is parsed by the
                // TokenIdJSON conversion operator.
                TokenIdJSON lvTokenid = (TokenIdJSON)Encoding.UTF8.GetString(Convert.FromBase64String(lcTokenParts[1]));

                return lvTokenid;
            }


            /// <summary>
            /// Checks every type the binary formatter asks to create and rejects anything outside a
            /// fixed set.
            /// </summary>
            private sealed class AdalConnectionBinder : System.Runtime.Serialization.SerializationBinder
            {
                /// <summary>
                /// The set covers a string dictionary, its key-value pairs and array, the runtime
                /// type of the default string comparer that a dictionary stores with its data, and
                /// string itself.
                /// </summary>
                private static readonly HashSet<Type> roAllowedTypes = new HashSet<Type>
                {
                    typeof(Dictionary<string, string>),
                    typeof(KeyValuePair<string, string>),
                    typeof(KeyValuePair<string, string>[]),
                    EqualityComparer<string>.Default.GetType(),
                    typeof(string)
                };

                /// <summary>
                /// Called by the formatter with the assembly and type names found in the stream.
                /// </summary>
                public override Type BindToType(string assemblyName, string typeName)
                {
                    // Passing false makes an unresolvable name return null instead of throwing, so
                    // it falls into the same rejection as a type outside the set.
                    Type lvType = Type.GetType(typeName + ", " + assemblyName, false);
                    // The SerializationException aborts the whole Deserialize call, so no partly
                    // built object reaches the caller.
                    if (lvType == null || !roAllowedTypes.Contains(lvType))
                        throw new System.Runtime.Serialization.SerializationException("Unexpected type in serialized connection: " + typeName);
                    return lvType;
                }
            }


            /// <summary>
            /// JSON member names must match the property names exactly, as no DataMember carries a
            /// Name; JSON members with no matching property are ignored.
            /// </summary>
            [System.Runtime.Serialization.DataContract]
            private class AuthResultJSON
            {
                private string _AccessToken;
                private string _AccessTokenType;
                private ExpiresOn _ExpiresOn;
                private string _IdToken;
                private bool _IsMultipleResourceRefreshToken;
                private string _RefreshToken;
                private string _TenantId;
                private object _UserAssertionHash;
                private UserInfo _UserInfo;
                /// <summary>
                /// One serializer instance per type is created once and reused by every conversion.
                /// </summary>
                private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(AuthResultJSON));

                [System.Runtime.Serialization.DataMember]
                public string AccessToken { get => _AccessToken; set => _AccessToken = value; }
                [System.Runtime.Serialization.DataMember]
                public string AccessTokenType { get => _AccessTokenType; set => _AccessTokenType = value; }
                [System.Runtime.Serialization.DataMember]
                public ExpiresOn ExpiresOn { get => _ExpiresOn; set => _ExpiresOn = value; }
                [System.Runtime.Serialization.DataMember]
                public string IdToken { get => _IdToken; set => _IdToken = value; }
                [System.Runtime.Serialization.DataMember]
                public bool IsMultipleResourceRefreshToken { get => _IsMultipleResourceRefreshToken; set => _IsMultipleResourceRefreshToken = value; }
                [System.Runtime.Serialization.DataMember]
                public string RefreshToken { get => _RefreshToken; set => _RefreshToken = value; }
                [System.Runtime.Serialization.DataMember]
                public string TenantId { get => _TenantId; set => _TenantId = value; }
                [System.Runtime.Serialization.DataMember]
                public object UserAssertionHash { get => _UserAssertionHash; set => _UserAssertionHash = value; }
                [System.Runtime.Serialization.DataMember]
                public UserInfo UserInfo { get => _UserInfo; set => _UserInfo = value; }

                /// <summary>
                /// Malformed JSON throws a SerializationException from ReadObject; the stream is
                /// not disposed, which holds no external resource.
                /// </summary>
                public static explicit operator AuthResultJSON(string inJson)
                {
                    return (AuthResultJSON)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
                }
            }


            /// <summary>
            /// Nested object for the result's expiry; DateTime is read in the JSON serializer's own
            /// date format, so a plain date string would fail to parse.
            /// </summary>
            [System.Runtime.Serialization.DataContract]
            private class ExpiresOn
            {
                private DateTime _dateTime;
                private int _offsetMinutes;

                [System.Runtime.Serialization.DataMember]
                public DateTime DateTime { get => _dateTime; set => _dateTime = value; }
                [System.Runtime.Serialization.DataMember]
                public int OffsetMinutes { get => _offsetMinutes; set => _offsetMinutes = value; }
            }


            /// <summary>
            /// User details from the result; ObtainedTokenInfo decoding does not read them, they
            /// only let the JSON parse.
            /// </summary>
            [System.Runtime.Serialization.DataContract]
            private class UserInfo
            {
                private string _DisplayableId;
                private string _FamilyName;
                private string _GivenName;
                private string _IdentityProvider;
                private object _PasswordChangeUrl;
                private object _PasswordExpiresOn;
                private string _UniqueId;
                [System.Runtime.Serialization.DataMember]
                public string DisplayableId { get => _DisplayableId; set => _DisplayableId = value; }
                [System.Runtime.Serialization.DataMember]
                public string FamilyName { get => _FamilyName; set => _FamilyName = value; }
                [System.Runtime.Serialization.DataMember]
                public string GivenName { get => _GivenName; set => _GivenName = value; }
                [System.Runtime.Serialization.DataMember]
                public string IdentityProvider { get => _IdentityProvider; set => _IdentityProvider = value; }
                [System.Runtime.Serialization.DataMember]
                public object PasswordChangeUrl { get => _PasswordChangeUrl; set => _PasswordChangeUrl = value; }
                [System.Runtime.Serialization.DataMember]
                public object PasswordExpiresOn { get => _PasswordExpiresOn; set => _PasswordExpiresOn = value; }
                [System.Runtime.Serialization.DataMember]
                public string UniqueId { get => _UniqueId; set => _UniqueId = value; }
            }
            #endregion
        }

        #region Token
        /// <summary>
        /// Claims read from the token payload; only the listed names are bound, and claims absent
        /// from the payload stay null or zero.
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        public class TokenIdJSON
        {
            private string _aud;
            private string _iss;
            /// <summary>
            /// The numeric claims are bound to int, so a payload value that is not a whole number
            /// within int range fails the parse.
            /// </summary>
            private int _iat;
            private int _nbf;
            private int _exp;
            private string _acr;
            private string _aio;
            private List<string> _amr;
            private string _app_displayname;
            private string _appid;
            private string _appidacr;
            private string _deviceid;
            private int _e_exp;
            private string _family_name;
            private string _given_name;
            private string _ipaddr;
            private string _name;
            private string _oid;
            private string _puid;
            private string _scp;
            private string _sub;
            private string _tid;
            private string _unique_name;
            private string _upn;
            private string _ver;
            /// <summary>
            /// Shared by every conversion, as in AuthResultJSON.
            /// </summary>
            private static DataContractJsonSerializer roSerializer = new DataContractJsonSerializer(typeof(TokenIdJSON));

            [System.Runtime.Serialization.DataMember]
            public string aud { get => _aud; set => _aud = value; }
            [System.Runtime.Serialization.DataMember]
            public string iss { get => _iss; set => _iss = value; }
            [System.Runtime.Serialization.DataMember]
            public int iat { get => _iat; set => _iat = value; }
            [System.Runtime.Serialization.DataMember]
            public int nbf { get => _nbf; set => _nbf = value; }
            [System.Runtime.Serialization.DataMember]
            public int exp { get => _exp; set => _exp = value; }
            [System.Runtime.Serialization.DataMember]
            public string acr { get => _acr; set => _acr = value; }
            [System.Runtime.Serialization.DataMember]
            public string aio { get => _aio; set => _aio = value; }
            [System.Runtime.Serialization.DataMember]
            public List<string> amr { get => _amr; set => _amr = value; }
            [System.Runtime.Serialization.DataMember]
            public string app_displayname { get => _app_displayname; set => _app_displayname = value; }
            [System.Runtime.Serialization.DataMember]
            public string appid { get => _appid; set => _appid = value; }
            [System.Runtime.Serialization.DataMember]
            public string appidacr { get => _appidacr; set => _appidacr = value; }
            [System.Runtime.Serialization.DataMember]
            public string deviceid { get => _deviceid; set => _deviceid = value; }
            [System.Runtime.Serialization.DataMember]
            public int e_exp { get => _e_exp; set => _e_exp = value; }
            [System.Runtime.Serialization.DataMember]
            public string family_name { get => _family_name; set => _family_name = value; }
            [System.Runtime.Serialization.DataMember]
            public string given_name { get => _given_name; set => _given_name = value; }
            [System.Runtime.Serialization.DataMember]
            public string ipaddr { get => _ipaddr; set => _ipaddr = value; }
            [System.Runtime.Serialization.DataMember]
            public string name { get => _name; set => _name = value; }
            [System.Runtime.Serialization.DataMember]
            public string oid { get => _oid; set => _oid = value; }
            [System.Runtime.Serialization.DataMember]
            public string puid { get => _puid; set => _puid = value; }
            [System.Runtime.Serialization.DataMember]
            public string scp { get => _scp; set => _scp = value; }
            [System.Runtime.Serialization.DataMember]
            public string sub { get => _sub; set => _sub = value; }
            [System.Runtime.Serialization.DataMember]
            public string tid { get => _tid; set => _tid = value; }
            [System.Runtime.Serialization.DataMember]
            public string unique_name { get => _unique_name; set => _unique_name = value; }
            [System.Runtime.Serialization.DataMember]
            public string upn { get => _upn; set => _upn = value; }
            [System.Runtime.Serialization.DataMember]
            public string ver { get => _ver; set => _ver = value; }

            /// <summary>
            /// Used by DecryptAuthResult on the decoded payload, and usable directly on any JSON
            /// text of the same shape.
            /// </summary>
            public static explicit operator TokenIdJSON(string inJson)
            {
                return (TokenIdJSON)roSerializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
            }
        }
        #endregion
    }
}
