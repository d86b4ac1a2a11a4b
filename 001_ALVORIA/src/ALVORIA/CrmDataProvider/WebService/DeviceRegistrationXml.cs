/*
 * Defines the types that XmlSerializer maps to and from the DeviceAddRequest and DeviceAddResponse
 * documents, plus an exception that carries a registration error code. A request is built from an
 * application id and a LiveDevice. Its constructor fills ClientInfo with the id and a fixed
 * version string. It fills Authentication with the device user's id and decrypted password. The
 * response types only hold the parsed elements.
 */
#pragma warning disable IDE0055

using Microsoft.CSharp.RuntimeBinder;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.ComponentModel;
using System.Resources;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace ALVORIA.CrmDataProvider.WebService {
    [EditorBrowsable(EditorBrowsableState.Never)]
    [XmlRoot("Authentication")]
    public sealed class DeviceRegistrationAuthentication {
        [XmlElement("Membername")]
        public string MemberName { get; set; }

        [XmlElement("Password")]
        public string Password { get; set; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [XmlRoot("ClientInfo")]
    public sealed class DeviceRegistrationClientInfo {
        /// <summary>
        /// Written as the name attribute, although it holds the application Guid.
        /// </summary>
        [XmlAttribute("name")]
        public Guid ApplicationId { get; set; }

        [XmlAttribute("version")]
        public string Version { get; set; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [XmlRoot("DeviceAddRequest")]
    public sealed partial class DeviceRegistrationRequest {
        /// <summary>
        /// A null device is rejected before device.User is read for the credentials.
        /// </summary>
        public DeviceRegistrationRequest(Guid applicationId, LiveDevice device) : this() {
            if (device == null) throw new ArgumentNullException("device");

            ClientInfo = new DeviceRegistrationClientInfo {
                ApplicationId = applicationId,
                Version = "1.2"
            };
            Authentication = new DeviceRegistrationAuthentication {
                MemberName = device.User.DeviceId,
                Password = device.User.DecryptedPassword
            };                
        }

        [XmlElement("ClientInfo")]
        public DeviceRegistrationClientInfo ClientInfo { get; set; }

        [XmlElement("Authentication")]
        public DeviceRegistrationAuthentication Authentication { get; set; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [XmlRoot("DeviceAddResponse")]
    public sealed class DeviceRegistrationResponse {
        /// <summary>
        /// Maps the lowercase success element, which XmlSerializer reads as an xsd boolean.
        /// </summary>
        [XmlElement("success")]
        public bool IsSuccess { get; set; }

        [XmlElement("puid")]
        public string Puid { get; set; }

        [XmlElement("Error")]
        public DeviceRegistrationResponseError Error { get; set; }

        [XmlElement("ErrorSubcode")]
        public string ErrorSubCode { get; set; }
    }

    [Serializable]
    public sealed class DeviceRegistrationFailedException : Exception {

        /// <summary>
        /// Set only by the constructor and exposed read-only through RegistrationErrorCode.
        /// </summary>
        private DeviceRegistrationErrorCode _errorCode;

        /// <summary>
        /// The message joins the enum value's name and the subcode with a colon; for example,
        /// subcode "abc" gives "&lt;code name&gt;: abc".
        /// </summary>
        public DeviceRegistrationFailedException(DeviceRegistrationErrorCode code, string subCode, Exception innerException)
            : base(code + ": " + subCode, innerException) {
            SetErrorCode(code);
        }
        public DeviceRegistrationErrorCode RegistrationErrorCode {
            get { return this._errorCode; }
        }

        private void SetErrorCode(DeviceRegistrationErrorCode errorCode) {
            this._errorCode = errorCode;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }
    }
}
