using Microsoft.IdentityModel.Clients.ActiveDirectory;
using System;
using System.Xml.Serialization;

namespace ALVORIA.CrmDataProvider.Helper
{
	/// <summary>
	/// Stored through XML serialization. ClientCredential is excluded because it is rebuilt from
	/// the id and secret.
	/// </summary>
	[Serializable]
	public class CustomClientApp
	{
		/// <summary>
		/// Application Client ID
		/// </summary>
		private string custom_client_id;

		/// <summary>
		/// Client Secret Key (Sensitive)
		/// </summary>
		private string custom_client_secret;

		/// <summary>
		/// Application Client ID
		/// </summary>
		public string CustomClientId
		{
			get { return custom_client_id; }
			set { custom_client_id = value; }
		}

		/// <summary>
		/// Client Secret Key (Sensitive)
		/// </summary>
		public string CustomClientSecret
		{
			get { return custom_client_secret; }
			set { custom_client_secret = value; }
		}

		/// <summary>
		/// Client Key Credential
		/// </summary>
		[XmlIgnore]
		public ClientCredential ClientCredential
		{
			get {
				// A new credential is built on every read, so later changes to the id or secret
				// are picked up.
				return new ClientCredential(this.CustomClientId, this.CustomClientSecret); ;
			}
		}
	}
}
