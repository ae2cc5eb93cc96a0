// Stand-in for the Welririx platform: the signed-in user. Sign-in is the platform's; this user is the administrator.
using System.Collections.Generic;
using Welririx.Core.Data;

namespace Welririx.Core.Security
{
	public class WelririxUser
	{
		#region Private Declarations
		private readonly List<string> m_ServerLicenses = new List<string>();
		private readonly DatabaseProvider m_Provider = new DatabaseProvider();
		#endregion

		/// <summary>
		/// Whether the site bought the named server licence. Nothing is bought unless a test's own call
		/// says so through PurchaseServerLicense.
		/// </summary>
		public bool HasPurchasedServerLicense(string license)
		{
			return m_ServerLicenses.Contains(license);
		}

		/// <summary>For a test's own call only: the site has bought the licence.</summary>
		public void PurchaseServerLicense(string license)
		{
			m_ServerLicenses.Add(license);
		}

		public DatabaseProvider GetProvider()
		{
			return m_Provider;
		}
	}
}
