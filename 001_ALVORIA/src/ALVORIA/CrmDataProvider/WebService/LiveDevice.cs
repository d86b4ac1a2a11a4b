/*
 * Mapping for XmlSerializer of a "Data" root element with a version attribute and User, Token,
 * Expiry and ClockSkew child elements. Expiry and ClockSkew stay plain strings with no date or
 * time parsing. The attribute EditorBrowsableState.Never hides the type from editor completion
 * lists.
 */
using System;
using System.Xml.Serialization;

namespace ALVORIA.CrmDataProvider.WebService
{
    [System.Xml.Serialization.XmlRootAttribute("Data")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class LiveDevice {
        
        private int versionField;
        
        private DeviceUserName userField;
        
        /// <summary>
        /// Kept as a raw XmlNode, so the token's inner markup round-trips without a typed mapping.
        /// </summary>
        private System.Xml.XmlNode tokenField;
        
        private string expiryField;
        
        private string clockSkewField;
        
        /// <summary>
        /// Serialized as an attribute of the root element, not as a child element.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("version")]
        public int Version {
            get {
                return versionField;
            }
            set {
                versionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("User")]
        public DeviceUserName User {
            get {
                return userField;
            }
            set {
                userField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Token")]
        public System.Xml.XmlNode Token {
            get {
                return tokenField;
            }
            set {
                tokenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Expiry")]
        public string Expiry {
            get {
                return expiryField;
            }
            set {
                expiryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ClockSkew")]
        public string ClockSkew {
            get {
                return clockSkewField;
            }
            set {
                clockSkewField = value;
            }
        }
    }
}
