using System;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// The fee group page: the code-behind of LicenseFeeGroup.aspx.
	/// </summary>
	public class LicenseFeeGroup : Welririx.UI.Web.Controls.Page
	{
	}
}
