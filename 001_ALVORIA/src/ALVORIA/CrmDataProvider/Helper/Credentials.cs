/*
 * Builds a user name and domain pair, splitting a combined login string when no domain is
 * supplied.
 */
using System;
using System.Linq;

namespace ALVORIA.CrmDataProvider.Helper
{
	public class Credentials
	{
		private string user_name;
		private string domain;
		private string password;

		public Credentials(string username, string domain)
		{
			string usernameTemp = username; string domainTemp = domain;
			// With no domain, the user name may hold both parts joined by one of two markers. The
			// split is on each single character of the marker, and the first two pieces are taken.
			// If neither marker appears, the name is kept and the domain stays as passed. A null
			// user name here throws.
			if (string.IsNullOrEmpty(domain))
			{
				if (username.Contains("å3"))
				{
					usernameTemp = username.Split("å3".ToCharArray())[0].ToString();
					domainTemp = username.Split("å3".ToCharArray())[1].ToString();
				}
				else if (username.Contains("å9"))
				{
					// The second marker reverses the order: the domain comes first and the user
					// name follows it.
					domainTemp = username.Split("å9".ToCharArray())[0].ToString();
					usernameTemp = username.Split("å9".ToCharArray())[1].ToString();
				}
			}
			else
			{
				usernameTemp = username;
				domainTemp = domain;
			}

			this.UserName = usernameTemp;
			this.Domain = domainTemp;
		}

		public string UserName
		{
			get
			{
				return this.user_name;
			}
			private set
			{
				this.user_name = value;
			}
		}

		public string Domain
		{
			get
			{
				return this.domain;
			}
			private set
			{
				this.domain = value;
			}
		}

		public string Password
		{
			get
			{
				return this.password;
			}
			private set
			{
				this.password = value;
			}
		}

	}
}
