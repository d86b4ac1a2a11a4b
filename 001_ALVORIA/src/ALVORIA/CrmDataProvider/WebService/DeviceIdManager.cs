using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel.Description;
using System.Xml.Linq;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// The device identity a Live ID (Microsoft account) connection signs in with beside the user:
    /// a generated device name and password kept per issuer in a file under the user's profile
    /// (LiveDeviceID). The Live ID device registration service is not rebuilt: a new identity is
    /// stored, not registered online.
    /// </summary>
    public static class DeviceIdManager
    {
        private const string DevicePrefix = "11";
        private const string DeviceFileName = "LiveDevice.xml";

        private static string DeviceFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "LiveDeviceID"); }
        }

        /// <summary>The device file of the issuer; an empty or null issuer names the default one.</summary>
        private static string DeviceFile(string inIssuer)
        {
            if (string.IsNullOrEmpty(inIssuer))
                return Path.Combine(DeviceFolder, DeviceFileName);
            string host = Uri.IsWellFormedUriString(inIssuer, UriKind.Absolute) ? new Uri(inIssuer).Host : inIssuer;
            return Path.Combine(DeviceFolder, host + "." + DeviceFileName);
        }

        /// <summary>Deletes the stored device, so the next sign-in makes a new one.</summary>
        public static void ClearDeviceFile(string inIssuer)
        {
            string file = DeviceFile(inIssuer);
            if (File.Exists(file))
                File.Delete(file);
        }

        /// <summary>The stored device of the issuer, or a new one when none is stored.</summary>
        public static ClientCredentials LoadOrRegisterDevice(Uri inIssuerUri)
        {
            string issuer = inIssuerUri == null ? null : inIssuerUri.ToString();
            string file = DeviceFile(issuer);
            if (File.Exists(file))
            {
                XElement device = XElement.Load(file);
                return Credentials((string)device.Element("DeviceName"), ((string)device.Element("Password")).bkb());
            }
            return RegisterDevice(issuer);
        }

        public static ClientCredentials RegisterDevice()
        {
            return RegisterDevice(null);
        }

        private static ClientCredentials RegisterDevice(string inIssuer)
        {
            string name = DevicePrefix + RandomText(22, "abcdefghijklmnopqrstuvwxyz0123456789");
            string password = RandomText(24, "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789!$%&");
            Directory.CreateDirectory(DeviceFolder);
            new XElement("Device", new XElement("DeviceName", name), new XElement("Password", password.bjy())).Save(DeviceFile(inIssuer));
            return Credentials(name, password);
        }

        private static ClientCredentials Credentials(string inName, string inPassword)
        {
            var credentials = new ClientCredentials();
            credentials.UserName.UserName = inName;
            credentials.UserName.Password = inPassword;
            return credentials;
        }

        private static string RandomText(int inLength, string inAlphabet)
        {
            var bytes = new byte[inLength];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return new string(bytes.Select(b => inAlphabet[b % inAlphabet.Length]).ToArray());
        }
    }
}
